/*
 * Holds per-planet enemy state whose timestamp is stored in PlayerPrefs under a key built from the
 * planet id. The constructor loads or creates that timestamp, then randomizes the arrival and
 * strike delays.
 */
using UnityEngine;
[System.Serializable]
public class Enemy
{
	public int planetId;

	public bool spawned;

	public float hp;

	public float hp_max;

	public int dmg;

	public string title;

	public Sprite sprite;

	public System.DateTime last_time;

	public bool give_reward;

	public float spawn_time;

	public float last_seen;

	public float strike_time;

	public float arrive_delay;

	public float strike_delay;

	private string save_str;

	public Enemy(int id)
	{
		planetId = id;
		// For planet 2 the key is "p2EnemyTime".
		save_str = "p" + planetId + "EnemyTime";
		Load();
		spawned = false;
		Reset();
	}

	public virtual void Reset()
	{
		last_seen = Time.time;
		// Both arguments are ints, so the upper bound is excluded: planet 2 gives Range(8, 26),
		// which is 8 to 25, and strike Range(3, 5), which is 3 or 4.
		arrive_delay = Random.Range(10 - planetId, 30 - planetId * 2);
		strike_delay = Random.Range(3, 6 - planetId / 2);
	}

	public virtual void Load()
	{
		if (!PlayerPrefs.HasKey(save_str))
		{
			// With no saved value, the current UTC time becomes last_time and is stored.
			Save();
		}
		else if (!System.DateTime.TryParse(PlayerPrefs.GetString(save_str), out last_time))
		{
			Debug.LogError("Problem reading saved enemy");
		}
	}

	public virtual void Save()
	{
		last_time = System.DateTime.UtcNow;
		PlayerPrefs.SetString(save_str, last_time.ToString());
	}
}
