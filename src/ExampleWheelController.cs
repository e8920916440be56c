/*
 * Spins this Rigidbody about its local x axis while the up or down arrow is held, and passes the
 * spin rate, scaled and clamped, to a material float.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))

        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // At the 100 rad/s cap this ratio reaches 1, but the clamp below keeps ±0.25, so -25 rad/s
        // on x already gives 0.25.
        var angularDot = (-m_Rigidbody.angularVelocity.x) / 100;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(angularDot, -0.25f, 0.25f));
        }
    }

    static class Uniforms
    {
        /// <summary>
        /// Looks the property ID up once, so Update does not hash the name every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
