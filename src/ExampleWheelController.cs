/*
 * Spins a Rigidbody around its local X axis while the up or down arrow is held. It also writes the
 * spin rate, scaled and clamped, into the _MotionAmount float of an optional renderer's material.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody> ();

        // Raised well above Unity's default limit of 7 rad/s so that repeated key presses can keep
        // speeding up the spin.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if(Input.GetKey(KeyCode.UpArrow))
        {
            // VelocityChange ignores mass, so each frame adds acceleration rad/s of local X spin:
            // negative for up and positive for down.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }
        else if(Input.GetKey(KeyCode.DownArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }

        if (motionVectorRenderer)
        {
            // Negated, divided by 100 and clamped to ±0.25. For example, -30 rad/s gives 0.3,
            // which is stored as 0.25.
            var value =-m_Rigidbody.angularVelocity.x/100.0f;
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(value, -0.25f, 0.25f));
        }
    }
}
