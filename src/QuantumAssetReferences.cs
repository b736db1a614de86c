/*
 * Keeps an editor-serialized list of GameObject references on one shared instance, with a
 * create-menu entry under Quantum.
 */
using UnityEngine;
using System.Collections.Generic;
using Quantum;

[CreateAssetMenu(menuName = "Quantum/"+ nameof(QuantumAssetReferences), fileName = nameof(QuantumAssetReferences))]
public class QuantumAssetReferences : MonoSingleton<QuantumAssetReferences> {
	[SerializeField]
	public List<GameObject> assets = new List<GameObject>();
}
