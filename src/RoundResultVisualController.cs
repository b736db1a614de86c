/*
 * Plays the end-of-round sequences. InitRound lays out a tile for each result on an 8-column grid
 * and schedules eliminated tiles to drop one at a time while a remaining count updates. All
 * qualified tiles then light up together. InitWinner hides the 3D board and animates a winner
 * screen through the UI camera. Both queue timed steps on the ActionHandler attached to this
 * object.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using BrivoBex;
using static BrivoBex.Easing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class RoundResultVisualController : MonoBehaviour
{
	public void InitWinner(ResultData player)
	{
		this.winnerLabel.text = PlayerNameHelper.TrimUsername(player.playerName);
		this.uiCamera.enabled = true;
		this.displayRoot.SetActive(false);
		this.skybox.SetActive(false);
		this.cam.GetComponent<Camera>().enabled = false;
		this.skinHelper.DisplaySkin(player.playerSkin);
		this.skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(player.playerColor).color);
		AnimationDef animation = MonoSingleton<SkinManager>.Instance.GetAnimation(player.animationID);
		this.skinHelper.GetComponentInChildren<Animator>().Play(animation.clipName);
		// The button starts below the screen and the character starts off to the left, at the
		// positions the later moves start from.
		this.okButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -200f);
		this.charRoot.anchoredPosition = new Vector3(-1000f, 12f);
		ActionHandler actionHandler = base.GetComponent<ActionHandler>();
		// The first step widens the circle mask's padding from 720 to 2500 over one second on a
		// sine-out curve. Its start callback queues the character slide at 0.75, the win panel
		// slide and fade at 1, and the button at 1.5. A second step hides any CameraFollow object.
		actionHandler.Func(base.gameObject, delegate(GameObject go)
		{
			ActionHandler comp = base.GetComponent<ActionHandler>();
			comp.Delay(0.75f).MoveTo(this.charRoot.gameObject, new Vector3(-1000f, 12f), new Vector3(-371f, 12f), 1f, TransformType.RECT_TRANSFORM, EasingType.QUINTIC_OUT);
			comp.Delay(1.5f).MoveTo(this.okButton, Vector3.zero, 1f, TransformType.RECT_TRANSFORM, EasingType.QUINTIC_OUT);
			this.winPanel.anchoredPosition = new Vector2(-500f, 30f);
			this.winPanel.GetComponent<CanvasGroup>().alpha = 0f;
			comp.Delay(1f).MoveTo(this.winPanel.gameObject, new Vector2(0f, 30f), 0.6f, TransformType.RECT_TRANSFORM, EasingType.QUINTIC_OUT);
			comp.Delay(1f).FadeTo(this.winPanel.gameObject, 1f, 0.6f, EasingType.LINEAR);
		}, delegate(GameObject go2, float t)
		{
			this.circleMask.SetPadding((int)Mathf.Lerp(720f, 2500f, Easing.SineOut(t)));
		}, 1f, EasingType.LINEAR, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR).Func(base.gameObject, delegate(GameObject go)
		{
			CameraFollow cameraFollow = UnityEngine.Object.FindObjectOfType<CameraFollow>();
			if (cameraFollow != null)
			{
				cameraFollow.gameObject.SetActive(false);
			}
		}, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR);
	}

	/// <summary>
	/// The returned delay is where the eliminations end. With 2 eliminated players it is 1 + 2 ×
	/// 0.15 = 1.3, and qualified tiles light up at 1.8.
	/// </summary>
	public float InitRound(List<ResultData> results)
	{
		UnityEngine.Object.FindObjectOfType<CameraFollow>().gameObject.SetActive(false);
		// Reparents the scene skybox under the result camera with an identity local transform and
		// puts its mesh on the UI_3D layer.
		SkyboxController skyboxController = UnityEngine.Object.FindObjectOfType<SkyboxController>();
		skyboxController.transform.SetParent(this.cam.transform);
		skyboxController.transform.localPosition = Vector3.zero;
		skyboxController.transform.localScale = Vector3.one;
		skyboxController.transform.localRotation = Quaternion.identity;
		skyboxController.gameObject.GetComponentInChildren<MeshRenderer>().gameObject.layer = LayerMask.NameToLayer("UI_3D");
		float delay = 1f;
		int eliminatedCount = 0;
		this.display.text = results.Count.ToString() + " " + LocalizationManager.GetTranslation("REMAINING", true, 0, true, false, null, null, true);
		List<GameObject> tiles = new List<GameObject>();
		ActionHandler actionHandler = base.GetComponent<ActionHandler>();
		for (int i = 0; i < results.Count; i++)
		{
			ResultData resultData = results[i];
			// Player IDs map onto an 8-wide grid. ID 13 gives column 5 and row 1, so with spacing
			// 3 the tile sits at x 4.5, height 0.375 and z -1.5.
			int column = resultData.playerID % 8;
			int row = resultData.playerID / 8;
			float height = Mathf.Lerp(0.5f, 0f, row / 4f);
			GameObject tile = UnityEngine.Object.Instantiate<GameObject>(this.playerPrefab, this.playerRoot, false);
			tile.transform.position = new Vector3((column - 3.5f) * this.spacing, height, (row - 1.5f) * this.spacing);
			tile.GetComponent<RoundResultTileHelper>().SetData(this.cam, resultData);
			tiles.Add(tile);
			if (!resultData.qualified)
			{
				eliminatedCount++;
				// Eliminated tiles sink 10 units over 2 seconds, staggered 0.15 seconds apart in
				// list order.
				actionHandler.Delay(delay).MoveTo(tile, tile.transform.position - new Vector3(0f, 10f, 0f), 2f, TransformType.WORLD_POSITION, EasingType.SINE_IN);
				// The count is captured for each tile, so each drop shows the total after its own
				// elimination. For example, with 10 results the third drop shows 7.
				int remainingCount = results.Count - eliminatedCount;
				actionHandler.Delay(delay).Func(base.gameObject, delegate(GameObject go)
				{
					tile.GetComponent<RoundResultTileHelper>().SetVisuals(false);
					this.display.text = remainingCount.ToString() + " " + LocalizationManager.GetTranslation("REMAINING", true, 0, true, false, null, null, true);
				}, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR);
				delay += 0.15f;
			}
		}
		// Shared by every qualify step, so only the first of them to run plays the sound.
		bool playSound = true;
		for (int j = 0; j < tiles.Count; j++)
		{
			GameObject tile = tiles[j];
			if (tile.GetComponent<RoundResultTileHelper>().resultData.qualified)
			{
				// Each qualified tile also gains the effect as a child.
				actionHandler.Delay(delay + 0.5f).Func(base.gameObject, delegate(GameObject go)
				{
					tile.GetComponent<RoundResultTileHelper>().SetVisuals(true);
					UnityEngine.Object.Instantiate<GameObject>(this.effectPrefab, tile.transform.position, Quaternion.identity, tile.transform);
					if (playSound)
					{
						MonoSingleton<SoundManager>.Instance.PlaySound2D("QUALIFY");
						playSound = false;
					}
				}, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR, null, 0f, EasingType.LINEAR);
			}
		}
		return delay;
	}

	public Transform playerRoot;

	public GameObject playerPrefab;

	public GameObject effectPrefab;

	public float spacing = 3f;

	public TextMeshPro display;

	public GameObject displayRoot;

	public GameObject skybox;

	public Transform cam;

	public Transform winnerCameraTransform;

	public Camera uiCamera;

	public TextMeshProUGUI winnerLabel;

	public GameObject okButton;

	public RectTransform winPanel;

	public UICircle circleMask;

	public RectTransform charRoot;

	public SkinHelper skinHelper;
}
