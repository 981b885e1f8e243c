/*
 * Holds an inspector-assigned GameObject list, pos, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class PosHolderJoinScreen : MonoBehaviour
{
	public List<GameObject> pos;
}
