// Stands in for UnityEngine.Rigidbody: holds its settings, and PhysicsWorld moves the body by its
// velocity (and gravity when useGravity) every frame.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public bool useGravity = true;

        // One frame of motion: gravity changes the velocity, the velocity moves the object.
        internal void Integrate(float dt)
        {
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            transform.position += velocity * dt;
        }
    }
}
