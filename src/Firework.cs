/*
 * Rises straight up at a random speed until its world height reaches a random threshold, then
 * spawns a random explosion, plays a positional sound, releases its trail effect and destroys
 * itself.
 */
using UnityEngine;

public class Firework : MonoBehaviour
{
    private float explosionHeight;
    public ParticleSystem effect;
    private float speed;
    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Start()
    {
        speed = Random.Range(40.0f, 50.0f);
        explosionHeight = Random.Range(40.0f, 60.0f);
    }

    private void Update()
    {
        // Speed is in units per second; at 45 and 60 frames per second this rises 0.75 units per
        // frame.
        myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y + (speed*Time.deltaTime), myTransform.position.z);
        if (myTransform.position.y >= explosionHeight)
        {
            Explode();
        }
    }

    private void Explode()
    {
        var explosionToSpawn = FireworkSpawner.GetRandomExplosion();

        if (explosionToSpawn != null)
        {
            Instantiate(explosionToSpawn, myTransform.position, Quaternion.identity);
        }
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("FireworkExplosion", myTransform.position);

        if (effect != null)
        {
            // Unparenting keeps the trail from being destroyed with this object, and Stop lets its
            // remaining particles fade.
            effect.transform.parent = null;
            effect.Stop();
        }


        Destroy(gameObject);
    }
}
