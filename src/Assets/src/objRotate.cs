/*
 * Spins the object about its up axis by 200 degrees times fixedDeltaTime on each OnGUI call.
 */
using System;
using UnityEngine;

[Serializable]
public class objRotate : MonoBehaviour
{
    private float speed;
    private Vector3 dir;

    public virtual void Start()
    {
        speed = 200;
    }

    public virtual void OnGUI()
    {
        transform.Rotate(Vector3.up * Time.fixedDeltaTime * speed);
    }
}
