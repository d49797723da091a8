/*
 * Every time the object is enabled, schedules destruction of its GameObject after the particle
 * system's duration plus start delay plus 0.1 seconds. For example, 2 plus 0.5 plus 0.1 gives 2.6
 * seconds.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Mono {

    internal sealed class ParticleAutoDestroy : MonoBehaviour
    {
        #region START
        void OnEnable()
        {
            ParticleSystem pariticeObj = GetComponent<ParticleSystem>();
            Invoke("ParticleDestroy", pariticeObj.duration + pariticeObj.startDelay + 0.1f);
        }
        #endregion

        #region DESTROY
        void ParticleDestroy()
        {
            Destroy(gameObject);
        }
        #endregion
    }
}
