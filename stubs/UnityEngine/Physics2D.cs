// Stand-in for the engine's 2D rigid body: it moves by its velocity (or to its MovePosition target) at
// each fixed step; no gravity and no collisions.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        Vector2 vel;
        bool hasTarget;
        Vector2 target;

        public Vector2 position
        {
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
        }

        public Vector2 velocity
        {
            get { return vel; }
            set { vel = value; }
        }

        public void MovePosition(Vector2 position)
        {
            target = position;
            hasTarget = true;
        }

        internal void Simulate(float dt)
        {
            Vector3 p = transform.position;
            if (hasTarget)
            {
                hasTarget = false;
                transform.position = new Vector3(target.x, target.y, p.z);
            }
            else
                transform.position = new Vector3(p.x + vel.x * dt, p.y + vel.y * dt, p.z);
        }
    }
}
