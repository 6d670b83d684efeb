// Stand-in for Unity's engine (UnityEngine): Camera (perspective or orthographic) with screen rays and their inverse.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;

        // The first enabled camera, in an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.s_cameras)
                {
                    if (!c.m_destroyed && c.enabled && c.gameObject.tag == "MainCamera" && Host.IsLive(c.gameObject))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        float Aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height at distance 1 (perspective, field of view 60) or in world units (orthographic, size 5).
        float HalfHeight { get { return orthographic ? 5f : Mathf.Tan(30f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 p_position)
        {
            Transform t = transform;
            float h = HalfHeight, x = (p_position.x / Screen.width * 2f - 1f) * h * Aspect, y = (p_position.y / Screen.height * 2f - 1f) * h;
            if (orthographic)
            {
                return new Ray(t.position + t.rotation * new Vector3(x, y, 0.3f), t.forward); // from the near clip plane
            }
            Vector3 d = t.rotation * new Vector3(x, y, 1f);
            return new Ray(t.position + d * 0.3f, d);
        }

        // p_position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p_position)
        {
            float h = orthographic ? HalfHeight : HalfHeight * p_position.z;
            Vector3 v = new Vector3((p_position.x / Screen.width * 2f - 1f) * h * Aspect, (p_position.y / Screen.height * 2f - 1f) * h, p_position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 p_position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p_position - transform.position);
            float h = orthographic ? HalfHeight : HalfHeight * v.z;
            return new Vector3((v.x / (h * Aspect) + 1f) * 0.5f * Screen.width, (v.y / h + 1f) * 0.5f * Screen.height, v.z);
        }
    }
}
