/*
 * Makes a bomb that, once triggered through TacDungNo, spawns its particle prefab and explodes
 * half a second later. The explosion finds colliders within _radius and reacts by tag or
 * component. Targets are unfrozen and pushed, fired rockets blow up, static rockets launch, other
 * bombs are triggered in turn, and any remaining rigidbodies are pushed. The bomb then plays its
 * sound, shakes the camera and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Wind.Audio;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Utils;
using UnityEngine;

internal class NormalBomb : MonoBehaviour
{

    [SerializeField]
    private float       _explosionForce = 5f;
    /// <summary>
    /// Passed to the force call only; _radius, not this value, decides which colliders are
    /// affected.
    /// </summary>
    [SerializeField]
    private float       _explosionRadius = 5f;
    [SerializeField]
    private float       _upForce = 5f;
    [SerializeField]
    private float       _radius = 5f;
    [SerializeField]
    private GameObject  _particulePrf;
    [SerializeField]
    private AudioClip   _audio;

    protected bool                                      isDead;
    protected int                                       audioIndex;
    /// <summary>
    /// Set once the bomb is triggered, so repeated calls to TacDungNo do nothing.
    /// </summary>
    protected bool                                      tacDungDaCham;

    #region IEnumerator

    public IEnumerator  NR_Explosion()
    {
        yield return new WaitForSeconds(0.5f);

        var cols = Physics2D.OverlapCircleAll(this.transform.position, this._radius);
        foreach (var col in cols)
        {
            // The bomb's own collider falls inside the overlap circle and is skipped.
            if (col.gameObject.GetInstanceID() == this.gameObject.GetInstanceID())
            {
                continue;
            }

            switch (col.tag)
            {
                case "Target":
                    {
                        var target = col.GetComponent<Target>();
                        if (target)
                        {
                            target.UnFrost();
                            target.GetComponent<Rigidbody2D>().AddExpExplosionForce(transform.position, _explosionForce, _explosionRadius, _upForce);
                        }
                    }
                    break;
                case "Rocket":
                    {
                        var rocket = col.GetComponent<Rocket>();
                        // Rockets in range that have not been fired are left alone.
                        if (rocket.IsFired)
                        {
                            rocket.Bomb();
                        }
                    }
                    break;
                default:
                    var staticRocket = col.GetComponent<StaticRocket>();
                    var normalBomb = col.GetComponent<NormalBomb>();
                    var rigid = col.GetComponent<Rigidbody2D>();

                    if (staticRocket)
                    {
                        staticRocket.CreateRocket();
                    }
                    else if (normalBomb)
                    {
                        // Chain reaction: each bomb waits its own 0.5 seconds. Three bombs, each
                        // reaching only the next, go off at 0.5, 1.0 and 1.5 seconds. The flag
                        // keeps a bomb caught by two blasts from exploding twice.
                        normalBomb.TacDungNo();
                    }
                    else if (rigid)
                    {
                        rigid.AddExpExplosionForce(transform.position, _explosionForce, _explosionRadius, _upForce);
                    }
                    break;
            }
        }

        AudioManager.Instance.PlayAudio(_audio, false, false);

        UIManager.Instance.ShakeCamera();

        Destroy(gameObject);
    }
    #endregion

    private void                        OnEnable()
    {
        // Re-enabling clears the flag, so a reactivated bomb can explode again.
        audioIndex = 0;
        tacDungDaCham = false;
    }

    protected void TacDungNo()
    {
        if (tacDungDaCham) return;

        tacDungDaCham = true;

        // A positive audioIndex marks a looping sound that must be stopped before the blast.
        if (audioIndex > 0)
        {
            AudioManager.Instance.StopAudioLoop(audioIndex);
        }

        GameManager.Instance.CreateItem(_particulePrf, this.transform.position, false);
        StartCoroutine(NR_Explosion());
    }
}
