/*
 * Holds one artefact's display data and bonuses, and stores its owned count in PlayerPrefs under a
 * key built from its id.
 */
using System;
using UnityEngine;

[Serializable]
public class Artefact
{
    public int id;
    public int rarity;
    public Sprite sprite;
    public string title;
    public string desc;
    public int amount;
    public string save_str;
    public Color frameColor;

    public float TAPbonus;
    public float DPSbonus;
    public float KILLbonus;
    public float STORAGEbonus;
    public float POPULATIONbonus;


    public Artefact(int i)
    {
        id = i;
        save_str = "artefact" + id;
        // PlayerPrefs.GetInt gives 0 for a key that was never saved, so a new artefact starts with
        // no copies.
        Load();
    }

    public virtual void Load()
    {
        amount = PlayerPrefs.GetInt(save_str);
    }

    public virtual void AddOne()
    {
        amount++;
        // Writes the count right away, so it stays in step with the stored value.
        PlayerPrefs.SetInt(save_str, amount);
    }
}
