/*
 * Once at Start, puts this object's particle renderer on the sorting layer and order chosen in the
 * inspector, so the particles draw in a set place among sprites. When IsApplyForChild is set, the
 * children's particle renderers get the same layer and order.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Mono {

    internal sealed class ParticeSorting : MonoBehaviour
    {
        public int LayerOrder;
        public bool IsApplyForChild;
        public string LayerName = string.Empty;

        #region START
        void Start()
        {
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = LayerName;
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = LayerOrder;
            if (IsApplyForChild)
            {
                // Only direct children are visited, not grandchildren, and children without a
                // ParticleSystem are skipped.
                for (int i = 0; i < transform.childCount; i++)
                {
                    ParticleSystem particeObj = transform.GetChild(i).GetComponent<ParticleSystem>();
                    if (particeObj != null)
                    {
                        particeObj.GetComponent<Renderer>().sortingLayerName = LayerName;
                        particeObj.GetComponent<Renderer>().sortingOrder = LayerOrder;
                    }
                }
            }
        }
        #endregion
    }
}
