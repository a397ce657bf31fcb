/*
 * Builds and spins a planet decorated with randomly placed building prefabs. Init finds the child
 * containers, hides the buildings container and fills it with 300 buildings. Update turns the
 * whole planet slowly about its z axis. CreateBuildings relies on buildings_root being set, so
 * Init has to run before it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class PlanetEnemy : MonoBehaviour
{
    public Transform buildings_root;
    public Transform model;
    private float rotSpd;

    public virtual void Init()
    {
        buildings_root = transform.FindChild("buildings");
        buildings_root.gameObject.SetActive(false);

        model = transform.FindChild("planetSphere");

        // The container stays inactive after filling, so the buildings are not shown until other
        // code activates it.
        CreateBuildings(300);
    }

    public virtual void Update()
    {
        // The speed eases toward 1 degree per second: starting from 0 with a 0.02 s frame, the
        // first frame gives 0.02.
        rotSpd = Mathf.Lerp(rotSpd, 1f, Time.deltaTime);

        float rotz = transform.eulerAngles.z + Time.deltaTime * rotSpd;
        Vector3 angles = transform.eulerAngles;
        angles.z = rotz;
        transform.eulerAngles = angles;
    }

    public virtual void CreateBuildings(int num)
    {
        // Clears earlier buildings so that calling this again replaces them instead of adding
        // more.
        foreach (Transform child in buildings_root) {
            if (child) {
                Destroy(child.gameObject);
            }
        }
        int current = 0;
        int y = 1;
        // Every prefab comes from the Resources folder whose name ends in the value of current,
        // and the same index picks the tint colour.
        GameObject[] array = (GameObject[])Resources.LoadAll("Buildings/planet0" + current, typeof(GameObject));
        for (int i = 0; i < num; i++) {
            GameObject gameObject = Instantiate(array[UnityEngine.Random.Range(0, array.Length)]);
            gameObject.transform.SetParent(buildings_root);
            // Tints the second material slot of the prefab's first child, so each prefab needs
            // that child and at least two materials.
            gameObject.transform.GetChild(0).GetComponent<Renderer>().materials[1].SetColor("_diffuseColor", @base.script.planets_colors[current]);
            // Each building starts above the root at a height of 4.95 * y. The two random turns
            // about the root then move it to a random spot on the sphere, up to 180 degrees about
            // the left axis and ±90 degrees about the up axis.
            gameObject.transform.position = new Vector3(buildings_root.position.x, 4.95f * y, buildings_root.position.z);
            gameObject.transform.RotateAround(buildings_root.position, Vector3.left, UnityEngine.Random.Range(0f, 180f));
            gameObject.transform.RotateAround(buildings_root.position, Vector3.up, UnityEngine.Random.Range(-90f, 90f));
        }
    }
}
