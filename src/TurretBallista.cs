/*
 * Adds reload visuals to the ballista turret. Each shot hides the bolt and fires the Shoot
 * trigger, and after a three-second countdown the Load trigger fires. The animator plays at
 * TimeManager's time scale.
 */
using UnityEngine;

public class TurretBallista : Turret
{
    public Animator animator;
    public GameObject boltModel;

    bool loadAnimation;
    float loadBoltTimer;
    const float loadBoltDelay = 3f;

    public override void Update()
    {
        base.Update();
        AnimationLogic();
    }

    public override void ShootProjectile()
    {
        base.ShootProjectile();
        ShowBolt(false);

        loadAnimation = true;
        loadBoltTimer = loadBoltDelay;
        if( animator ) {
            animator.SetTrigger("Shoot");
        }
    }

    public void ShowBolt(bool show) {
        if(boltModel == null ) {
            return;
        }
        boltModel.SetActive(show);
    }

    void AnimationLogic() {

        if( animator == null ) {
            return; 
        }

        animator.speed = TimeManager.instance.timeScale;

        if( loadAnimation ) {
            // The countdown uses TimeManager.deltaTime. Load is triggered on the first frame after
            // the timer reaches zero.
            if( loadBoltTimer > 0 ) {
                loadBoltTimer -= TimeManager.deltaTime;
                return;
            }
            loadAnimation = false;
            animator.SetTrigger("Load");
        }

    }

    /// <summary>
    /// Sets the timer to zero with loading pending, so Load fires on the next Update.
    /// </summary>
    public override void ResetTurret()
    {
        base.ResetTurret();
        loadBoltTimer = 0;
        loadAnimation = true;
        ShowBolt(false);
    }

}
