/*
 * Launches a rocket that speeds up and spirals in one random direction, then destroys it after its
 * lifetime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class Rocket : MonoBehaviour
{
    private float starttime;
    private float lifetime;
    private float speed;
    private float dir;

    public Rocket()
    {
        lifetime = 5f;
        speed = 10;
    }

    public virtual void Start()
    {
        starttime = Time.time;


        // Start resets speed to 1, so the speed that is used always begins at 1.
        speed = 1;
        // dir is either -1 or 1, each with equal odds, and picks the spin direction.
        dir = UnityEngine.Random.value <= 0.5f ? -1 : 1;
    }

    public virtual void Update()
    {
        if (Time.time <= starttime + lifetime) {
            speed += Time.deltaTime;
            // Speed grows by 1 per second and the movement uses its square. Near the 5 s limit the
            // speed is about 6, giving roughly 36 units per second along local up.
            transform.Translate(Vector3.up * Time.deltaTime * speed * speed);
            
            float rotz = transform.localEulerAngles.z + dir * Time.deltaTime * speed * 5;
            Vector3 angles = transform.localEulerAngles;
            angles.z = rotz;
            transform.localEulerAngles = angles;


        }
        else
            Destroy(gameObject);


    }
}
