/*
 * Tree deposit that refreshes its trunk/crown display on Start. When depleted, it detaches its
 * model so the model can fall and sink on a delay while the deposit itself is destroyed at once.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ResourceDepositTree : ResourceDeposit {

    public Animation anim;
    public Transform modelHolder;

    public override void Start() {
        base.Start();
        UpdateTreeModel();
    }

    public override void DepleteDeposit() {

        if (modelHolder != null) {
            DestroyDelay delay = modelHolder.gameObject.AddComponent<DestroyDelay>();
            delay.delay = 10;
            delay.noTimeScale = true;
            delay.sink = true;
            // Unparenting keeps the model alive after DestroyDeposit; DestroyDelay removes it
            // later.
            modelHolder.transform.parent = null;

            if (anim) {
                anim.Play("TreeFall");
            }

            // Disabling the obstacles stops nav mesh agents from avoiding the falling model.
            foreach (UnityEngine.AI.NavMeshObstacle obstacle in modelHolder.GetComponentsInChildren<UnityEngine.AI.NavMeshObstacle>()) {
                obstacle.enabled = false;
            }

            if (Vector3.Distance(transform.position, CameraControl.instance.myTransform.position) <= 100f) {
                MasterAudio.PlaySound3DAtVector3AndForget("TreeFall", transform.position);
            }
        }

        DestroyDeposit();
    }

}
