// The bird bucket (WorldThree level 3 "Snow Bucket"), played with the mouse through the start.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BirdBucketTests
{
	const string ShowBucket = "mouse -4.5 5.4";

	/// <summary>WorldThree level 3, every world unlocked; `change` may edit the world's data first.</summary>
	static Staff OpenSnowBucket(GameSession game, Action<PuzzleElement> change = null)
	{
		game.Play("wait 2");
		PlayerPrefsUtility.SetEncryptedInt("unlockall", 1);
		if (change != null)
			change(game.Find<LevelLoadingManager>().puzzleLevelList[2].GamePuzzleList[2]);
		game.Play("key Space", "wait 5", "key RightArrow", "key RightArrow", "key RightArrow", "key Return", "wait 4",
			"key RightArrow", "key RightArrow", "key RightArrow", "key Return", "wait 5");
		return game.Find<Staff>();
	}

	/// <summary>Drags from (x0, y0) to (x1, y1) and lets go.</summary>
	static void Drag(GameSession game, float x0, float y0, float x1, float y1)
	{
		game.Play(FormattableString.Invariant($"mouse {x0} {y0}"), "press", "wait 0.2",
			FormattableString.Invariant($"mouse {x1} {y1}"), "wait 0.5", "release");
	}

	[Fact]
	public void BirdsGoFromTheBucketOntoTheStaffAndBackAndAFullResetRefillsIt()
	{
		using (var game = new GameSession())
		{
			Staff staff = OpenSnowBucket(game);
			BirdBucket bucket = staff.birdBucket;
			StaffBird a = staff.staffBirdList[0], b = staff.staffBirdList[1];
			Assert.True(a.IsInBucket && b.IsInBucket);
			Assert.Equal(new[] { a, b }, bucket.BirdList);

			// The tucked bucket's birds are out of view; pointing above y 5.25, still on the screen, brings
			// the bucket down; bird a (slot 0) onto row 9 at x 0.
			Assert.True(a.transform.position.y > Camera.main.orthographicSize);
			game.Play(ShowBucket, "wait 1.5");
			Assert.InRange(Input.mousePosition.y, 0f, Camera.ScreenHeight);
			Assert.Equal(4.91f, a.transform.position.y, 2);
			Drag(game, -4.5f, 4.91f, 0f, 3.46f);
			Assert.False(a.IsInBucket);
			Assert.Contains(a, staff.musicRows[9].BirdsOnRow);
			Assert.Equal(new Vector3(0f, 3.46f, 0f), a.transform.position);
			Assert.Equal(new[] { b }, bucket.BirdList);

			// Back above the line while the bucket shows: into the bucket, after b.
			Drag(game, 0f, 3.46f, 0f, 5.4f);
			Assert.True(a.IsInBucket);
			Assert.Equal(new[] { b, a }, bucket.BirdList);

			// Both out (b onto row 6 at x 2, then a onto row 9), then R: both back in the bucket.
			Drag(game, -4.5f, 4.91f, 2f, 2.71f);
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, 0f, 3.46f);
			Assert.False(a.IsInBucket || b.IsInBucket);
			Assert.Empty(bucket.BirdList);
			game.Play("key R", "wait 1");
			Assert.True(a.IsInBucket && b.IsInBucket);
			Assert.Equal(new[] { a, b }, bucket.BirdList);
			Assert.DoesNotContain(a, staff.musicRows[9].BirdsOnRow);

			// a onto row 9 again and fly: the bucket slides up out of the way; 2 + 3 = 5.
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, 0f, 3.46f);
			game.Play("key Space", "wait 1.5");
			// The flight place: 5.5 above the staff (shown 3.7, tucked away 4.65).
			Assert.Equal(staff.transform.position.y + 5.5f, bucket.transform.position.y, 2);
			game.Play("wait 8");
			Assert.True(game.Logged("Bird value: 5. Nest Value: 5 **SUCCESS**"));
			Assert.True(game.Logged("LEVEL IS COMPLETE"));

			// The world's last level: Space goes back to level select. Opened again, the bucket still comes in.
			game.Play("key Space", "wait 8", "key RightArrow", "key RightArrow", "key RightArrow", "key Return", "wait 5");
			staff = game.Find<Staff>();
			Assert.True(staff.staffBirdList[0].IsInBucket);
			game.Play(ShowBucket, "wait 1.5");
			Assert.Equal(4.91f, staff.staffBirdList[0].transform.position.y, 2);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}

	[Fact]
	public void OnlyARowHeldByASoleLineBirdRefusesABucketBirdAndAHiddenBucketTakesNone()
	{
		using (var game = new GameSession())
		{
			// Bird b made a SoleLine bird; both start on row 6, in the bucket.
			Staff staff = OpenSnowBucket(game, p => p.staffList[0].staffBirdList[1].birdType = StaffBird.BirdType.SoleLine);
			StaffBird a = staff.staffBirdList[0], b = staff.staffBirdList[1];
			Assert.Equal(StaffBird.BirdType.SoleLine, b.birdType);

			// Row 6 is empty (b is in the bucket): it takes a. Then a goes back into the bucket.
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, -2f, 2.71f);
			Assert.False(a.IsInBucket);
			Assert.Equal(new[] { a }, staff.musicRows[6].BirdsOnRow);
			Drag(game, -2f, 2.71f, -2f, 5.4f);
			Assert.Equal(new[] { b, a }, staff.birdBucket.BirdList);
			Assert.Empty(staff.musicRows[6].BirdsOnRow);

			// b onto row 9; a onto row 9 is refused and goes back into the bucket.
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, 2f, 3.46f);
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, -2f, 3.46f);
			Assert.True(game.Logged("Placing back in bucket"));
			Assert.True(a.IsInBucket);
			Assert.Equal(new[] { a }, staff.birdBucket.BirdList);
			Assert.Equal(new[] { b }, staff.musicRows[9].BirdsOnRow);

			// Dragged to y 5 with the bucket hidden (it shows only from 5.25): onto the top row instead.
			game.Play(ShowBucket, "wait 1.5");
			Drag(game, -4.5f, 4.91f, -2f, 2.71f);
			game.Play("wait 1.5");
			Assert.False(staff.birdBucket.ShowingBucket);
			Drag(game, -2f, 2.71f, -2f, 5f);
			Assert.False(a.IsInBucket);
			Assert.Equal(new[] { a }, staff.musicRows[14].BirdsOnRow);
			Assert.Empty(EngineDriver.Exceptions);
		}
	}
}
