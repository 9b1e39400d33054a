using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gear worn by a character: one piece per gear type, each an instance of a gear prefab placed
/// on the body (helmets on the head, everything else on the torso). Every change raises the
/// attached-gear actions.
/// </summary>
public class CharacterGearHandler : MonoBehaviour
{
	private readonly List<Gear> m_attachedGear = new List<Gear>();

	private Action m_onAttachedGear;

	public void AddOnAttachedGearAction(Action action)
	{
		m_onAttachedGear += action;
	}

	/// <summary>
	/// Puts an instance of the gear prefab on the body, replacing the piece of the same type.
	/// </summary>
	public void AttachGear(Gear gear)
	{
		AttachInstance(gear, gear.itemIndex);
		GearChanged();
	}

	/// <summary>
	/// Puts on the gear of each item index: the database entry's prefab is the gear itself or an
	/// equipment pickup holding it. Indices without such an entry are skipped.
	/// </summary>
	public void AttachGear(int[] gear)
	{
		for (int i = 0; i < gear.Length; i++)
		{
			int index = gear[i];
			if (!LootDatabase.Instance.HasDataEntry(index))
			{
				continue;
			}
			GameObject prefab = LootDatabase.Instance.GetDataEntry(index).prefab;
			if (prefab == null)
			{
				continue;
			}
			Gear gearPrefab = prefab.GetComponent<Gear>();
			if (gearPrefab == null)
			{
				GearPickup gearPickup = prefab.GetComponent<GearPickup>();
				if (gearPickup != null)
				{
					gearPrefab = gearPickup.gear;
				}
			}
			if (gearPrefab != null)
			{
				AttachInstance(gearPrefab, index);
			}
		}
		GearChanged();
	}

	public void RemoveGear(Gear.GearType type)
	{
		if (RemoveInstance(type))
		{
			GearChanged();
		}
	}

	public void RemoveAllGear()
	{
		if (m_attachedGear.Count == 0)
		{
			return;
		}
		for (int i = 0; i < m_attachedGear.Count; i++)
		{
			if (m_attachedGear[i] != null)
			{
				UnityEngine.Object.Destroy(m_attachedGear[i].gameObject);
			}
		}
		m_attachedGear.Clear();
		GearChanged();
	}

	/// <summary>
	/// The attached piece of that type, or null.
	/// </summary>
	public Gear GetGearInstance(Gear.GearType type)
	{
		for (int i = 0; i < m_attachedGear.Count; i++)
		{
			if (m_attachedGear[i].gearType == type)
			{
				return m_attachedGear[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True when at least piecesNeeded attached pieces belong to the set.
	/// </summary>
	public bool IsSetBonusActive(Gear.SetBonus bonus, int piecesNeeded)
	{
		int count = 0;
		for (int i = 0; i < m_attachedGear.Count; i++)
		{
			if (m_attachedGear[i].setBonus == bonus)
			{
				count++;
			}
		}
		return count >= piecesNeeded;
	}

	/// <summary>
	/// Item indices of the attached pieces that came from the loot database, in the order they
	/// were attached.
	/// </summary>
	public int[] GetAllGearIndices()
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < m_attachedGear.Count; i++)
		{
			if (m_attachedGear[i].itemIndex >= 0)
			{
				indices.Add(m_attachedGear[i].itemIndex);
			}
		}
		return indices.ToArray();
	}

	private void AttachInstance(Gear gearPrefab, int itemIndex)
	{
		RemoveInstance(gearPrefab.gearType);
		Transform bodyPart = GetBodyPart(gearPrefab.gearType);
		GameObject instance = UnityEngine.Object.Instantiate(gearPrefab.gameObject);
		instance.transform.SetParent(bodyPart);
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		Gear gear = instance.GetComponent<Gear>();
		gear.itemIndex = itemIndex;
		m_attachedGear.Add(gear);
	}

	private bool RemoveInstance(Gear.GearType type)
	{
		Gear gear = GetGearInstance(type);
		if (gear == null)
		{
			return false;
		}
		m_attachedGear.Remove(gear);
		UnityEngine.Object.Destroy(gear.gameObject);
		return true;
	}

	private void GearChanged()
	{
		if (m_onAttachedGear != null)
		{
			m_onAttachedGear();
		}
	}

	private Transform GetBodyPart(Gear.GearType type)
	{
		if (type == Gear.GearType.HELMET)
		{
			Head head = GetComponentInChildren<Head>();
			if (head != null)
			{
				return head.transform;
			}
		}
		else
		{
			Torso torso = GetComponentInChildren<Torso>();
			if (torso != null)
			{
				return torso.transform;
			}
		}
		return base.transform;
	}
}
