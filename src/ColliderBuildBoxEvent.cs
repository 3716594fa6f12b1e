/*
 * Tracks build-box trigger colliders overlapping this object, ignoring those belonging to the
 * building currently being placed through BuildController. It raises an enter event when the first
 * such collider arrives and an exit event when the last one leaves. Listeners see only changes in
 * occupancy, never each individual collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColliderBuildBoxEvent : MonoBehaviour
{
	/// <summary>
	/// Backing flag for IsOccupied. Assigning it directly would skip the events.
	/// </summary>
	private bool isOccupied;

	public List<GameObject> buildBoxColliders = new List<GameObject>();

	public event Action OnBuildBoxTriggerExitAction;

	public event Action OnBuildBoxTriggerEnterAction;

	/// <summary>
	/// Events fire only when the value actually changes, so assigning true twice raises one enter
	/// event.
	/// </summary>
	public bool IsOccupied
	{
		get
		{
			return isOccupied;
		}
		set
		{
			if (isOccupied != value)
			{
				isOccupied = value;
				if (isOccupied)
				{
					OnBuildBoxTriggerEnterAction?.Invoke();
					return;
				}
				OnBuildBoxTriggerExitAction?.Invoke();
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		// Requires tagged colliders to have a parent transform; the parent is compared against the
		// building being placed.
		if (other.gameObject.tag == Strings.StringTable.BuildBoxTagFirst() || other.gameObject.tag == Strings.StringTable.BuildBoxTagSecond())
		{
			if (other.transform.parent.gameObject != BuildController.Instance.currentBuilding)
			{
				buildBoxColliders.Add(other.gameObject);
				IsOccupied = true;
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == Strings.StringTable.BuildBoxTagFirst() || other.gameObject.tag == Strings.StringTable.BuildBoxTagSecond())
		{
			if (other.transform.parent.gameObject != BuildController.Instance.currentBuilding)
			{
				buildBoxColliders.Remove(other.gameObject);
				// Occupancy clears only once the list is empty, so overlapping several boxes keeps
				// the object occupied until the last one exits.
				IsOccupied = buildBoxColliders.Count > 0;
			}
		}
	}
}
