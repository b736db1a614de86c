/*
 * Drives one player tile on the round results board. SetData fills in the name, skin and colour
 * and turns the character toward the camera. Then either SetVisuals marks the tile as qualified or
 * eliminated, or SetWinner gives it the crowned look. SetVisuals reads the result stored by
 * SetData, so SetData must run first.
 */
using BrivoBex;
using TMPro;
using UnityEngine;

public class RoundResultTileHelper : MonoBehaviour
{
	public void SetData(Transform cam, ResultData data)
	{
		this.resultData = data;
		this.playerName.text = PlayerNameHelper.TrimUsername(data.playerName);
		this.skinHelper.DisplaySkin(data.playerSkin);
		this.skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(data.playerColor).color);
		Vector3 toCamera = cam.position - this.charRoot.position;
		// Zeroing the height keeps the character upright, so it turns only about the vertical
		// axis.
		toCamera.y = 0f;
		this.charRoot.rotation = Quaternion.LookRotation(toCamera.normalized, Vector3.up);
	}

	private void UpdatePlayerName()
	{
	}

	public void SetVisuals(bool qualify)
	{
		// Only a qualifying tile plays its celebration clip. An eliminated tile just swaps its
		// material.
		if (qualify)
		{
			AnimationDef animation = MonoSingleton<SkinManager>.Instance.GetAnimation(this.resultData.animationID);
			this.animator.Play(animation.clipName);
			this.tileRenderer.material = this.qualifyMaterial;
			return;
		}
		this.tileRenderer.material = this.eliminateMaterial;
	}

	public void SetWinner(string animationID)
	{
		AnimationDef animation = MonoSingleton<SkinManager>.Instance.GetAnimation(animationID);
		this.animator.Play(animation.clipName);
		this.tileRenderer.enabled = false;
		this.playerName.gameObject.SetActive(false);
		this.crown.SetActive(true);
	}

	public ResultData resultData;

	public MeshRenderer tileRenderer;

	public Material qualifyMaterial;

	public Material eliminateMaterial;

	public TextMeshPro playerName;

	public GameObject crown;

	public SkinHelper skinHelper;

	public Animator animator;

	public Transform charRoot;
}
