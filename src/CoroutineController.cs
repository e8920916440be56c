using System.Collections;
using System.Collections.Generic;

public enum CoroutineState
{
	Ready,
	Running,
	Paused,
	Finished
}

/// <summary>
/// Pause, resume and stop handle for a routine started with SPBehavior.StartCoroutineEx.
/// While paused the routine does not advance; once stopped it ends at its next step.
/// </summary>
public class CoroutineController
{
	private IEnumerator routine;
	public CoroutineState state;

	public CoroutineController(IEnumerator routine)
	{
		this.routine = routine;
		state = CoroutineState.Ready;
	}

	/// <summary>
	/// The wrapper the engine runs. It steps the routine itself and passes on what it yields
	/// (WaitForSeconds, Coroutine, null); a yielded IEnumerator is stepped here as a nested routine,
	/// so pausing holds it too.
	/// </summary>
	public IEnumerator Run()
	{
		if (state == CoroutineState.Ready)
		{
			state = CoroutineState.Running;
		}

		Stack<IEnumerator> routines = new Stack<IEnumerator>();
		routines.Push(routine);

		try
		{
			while (routines.Count > 0 && state != CoroutineState.Finished)
			{
				if (state == CoroutineState.Paused)
				{
					yield return null;
					continue;
				}

				IEnumerator current = routines.Peek();

				if (!current.MoveNext())
				{
					routines.Pop();
					continue;
				}

				IEnumerator nested = current.Current as IEnumerator;

				if (nested != null)
				{
					routines.Push(nested);
					continue;
				}

				yield return current.Current;
			}
		}
		finally
		{
			state = CoroutineState.Finished;
		}
	}

	public void Pause()
	{
		if (state == CoroutineState.Running)
		{
			state = CoroutineState.Paused;
		}
	}

	public void Resume()
	{
		if (state == CoroutineState.Paused)
		{
			state = CoroutineState.Running;
		}
	}

	public void Stop()
	{
		state = CoroutineState.Finished;
	}
}
