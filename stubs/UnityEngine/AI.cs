// Stand-in for the Unity engine (not Unity): navigation. There is no navigation mesh: every path is a
// straight line from start to end with one corner at its middle, and an agent walks its path's corners.
namespace UnityEngine.AI
{
    public struct NavMeshQueryFilter
    {
        public int areaMask { get; set; }
        public int agentTypeID { get; set; }
    }

    public sealed class NavMeshPath
    {
        /// <summary>The path's own array: writing a corner changes the path.</summary>
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, (sourcePosition + targetPosition) / 2, targetPosition };
            return true;
        }
    }

    /// <summary>Moves its transform along its path's corners at its speed each frame while enabled.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float radius = 0.5f;
        public float stoppingDistance;
        public int agentTypeID;
        [System.NonSerialized] Vector3[] corners;
        [System.NonSerialized] int next;

        public bool pathPending { get { return false; } }

        public float remainingDistance
        {
            get
            {
                if (corners == null) return 0;
                float left = 0;
                Vector3 at = transform.position;
                for (int i = next; i < corners.Length; i++)
                {
                    left += Vector3.Distance(at, corners[i]);
                    at = corners[i];
                }
                return left;
            }
        }

        public bool SetPath(NavMeshPath path)
        {
            if (!isActiveAndEnabled) return false;
            corners = (Vector3[])path.corners.Clone();
            next = corners.Length > 1 ? 1 : 0;
            return true;
        }

        public void ResetPath() { corners = null; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            corners = null;
            return true;
        }

        void Update()
        {
            float step = speed * Time.deltaTime;
            while (corners != null && next < corners.Length && step > 0)
            {
                float d = Vector3.Distance(transform.position, corners[next]);
                transform.position = Vector3.MoveTowards(transform.position, corners[next], step);
                step -= d;
                if (step >= 0) next++;
            }
        }
    }
}
