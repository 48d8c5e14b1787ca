// Stand-in for Unity's UnityEngine.UI.CanvasScaler (settings only).
namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set { m_ReferencePixelsPerUnit = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
