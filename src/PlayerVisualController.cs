/*
 * Drives the Unity-side look of one Quantum player entity: skin, team material, floating name tag,
 * footsteps, particles and animator state. Start reads the verified frame once to set up skin,
 * name tag and rocket display. It also subscribes to Quantum events that hide or show the avatar
 * on reset and spawn, swap powerup visuals, play emotes and emit rocket particles. Each LateUpdate
 * reads the predicted frame to derive grounded, falling, sliding and speed values, feeds them to
 * the Animator, leans the spine and stun bones from a smoothed velocity, and places the name tag.
 * SetLocalPlayer depends on the name tag that Start creates, so it has to be called after Start.
 */
using Photon.Realtime;
using Quantum;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerVisualController : MonoBehaviour
{
	/// <summary>
	/// Entity view on the same GameObject, fetched in Start; its EntityRef keys every frame lookup
	/// and the entity-based event filters.
	/// </summary>
	private EntityView _root;

	public Animator Animator;

	public GameObject NickNamePrefab;

	/// <summary>
	/// Added to the name tag's anchored position after projection, in canvas units.
	/// </summary>
	public Vector2 NicknameOffset;

	/// <summary>
	/// Name tag instance created in Start and parented under the UI controller's player name root
	/// rather than under this object, so it is destroyed in OnDestroy.
	/// </summary>
	private RectTransform _myNickname;

	private RectTransform _myCanvas;

	private CanvasGroup canvasGroup;

	private RectTransform _UIRectTransform;

	private float resolutionRatio;

	public ParticleSystem jumpParticles;

	public ParticleSystem rocketParticles;

	public Transform spine;

	public Material SeeThroughMaterial;

	public Material TeamAMaterial;

	public Material TeamBMaterial;

	public SkinHelper skinHelper;

	public GameObject hitTest;

	public GameObject optimizedShadow;

	/// <summary>
	/// Player index taken from the FallGirl component in Start; the PlayerRef event handlers
	/// compare against it.
	/// </summary>
	private int myPlayer;

	/// <summary>
	/// JetpackingTimer divided by 3, refreshed each visible LateUpdate and read through
	/// GetRocketProgress.
	/// </summary>
	private float rocketProgress;

	/// <summary>
	/// Bounds of Animator.speed while running, before the surface multiplier is applied; see
	/// LateUpdate.
	/// </summary>
	public float minAnimSpeed = 0.5f;

	public float maxAnimSpeed = 1.3f;

	/// <summary>
	/// Set in Start on rocket team levels so OnPlayerSpawn can show the bazooka again after a
	/// reset.
	/// </summary>
	private bool rocketDisplay;

	/// <summary>
	/// Set by SetLocalPlayer; gives the name tag full opacity, keeps it updated when names and
	/// emotes are off, plays the land sound and keeps the optimized shadow off on spawn.
	/// </summary>
	private bool isLocal;

	private Vector3 velocity;

	/// <summary>
	/// Seconds spent airborne while moving down, zeroed when grounded or rising; landing effects
	/// need more than 0.4 and the falling animation more than 0.2.
	/// </summary>
	private float fallTimer;

	/// <summary>
	/// Grounded value from the previous LateUpdate, used to detect the moment of landing.
	/// </summary>
	private bool oldGrounded;

	private bool grounded;

	private bool sliding;

	private bool jumping;

	private float drag;

	private int groundedCount;

	private int powerup;

	private int slideAnimHash;

	private int ragdollAnimHash;

	private int stunnedAnimID;

	private int jumpingAnimID;

	private int fallingAnimID;

	private int slidingAnimID;

	private int groundedAnimID;

	private int velocityAnimID;

	public FootstepController footSteps;

	public GameObject effectRoot;

	private long surfaceID = 0L;

	public List<Transform> stunTransforms = new List<Transform>();

	private bool displayPlayerNames = true;

	private bool displayPlayerEmotes = true;

	/// <summary>
	/// Cleared on reset and set on spawn; footstep emission stays off while it is false.
	/// </summary>
	private bool showFootsteps = true;

	/// <summary>
	/// Eased toward the physics velocity each frame and used only for the lean angles.
	/// </summary>
	private Vector3 visualVelocity = Vector3.zero;

	public int GetPlayer()
	{
		return myPlayer;
	}

	public EntityRef GetEntity()
	{
		return _root.EntityRef;
	}

	public float GetRocketProgress()
	{
		return rocketProgress;
	}

	private void Start()
	{
		// Both settings default to 1, so names and emotes show unless 0 is stored.
		displayPlayerNames = PlayerPrefs.GetInt("PLAYER_NAMES", 1) > 0;
		displayPlayerEmotes = PlayerPrefs.GetInt("PLAYER_EMOTES", 1) > 0;
		slideAnimHash = Animator.StringToHash("Slide");
		ragdollAnimHash = Animator.StringToHash("Ragdoll");
		stunnedAnimID = Animator.StringToHash("stunned");
		jumpingAnimID = Animator.StringToHash("jumping");
		fallingAnimID = Animator.StringToHash("falling");
		slidingAnimID = Animator.StringToHash("sliding");
		groundedAnimID = Animator.StringToHash("grounded");
		velocityAnimID = Animator.StringToHash("velocity");
		_root = GetComponent<EntityView>();
		_myCanvas = MonoSingleton<UIController>.Instance.playerNameRoot;
		_UIRectTransform = _myCanvas.parent.GetComponent<RectTransform>();
		GameObject nameTag = UnityEngine.Object.Instantiate(NickNamePrefab);
		// Setup reads confirmed state from the verified frame, while LateUpdate later reads the
		// predicted one.
		Frame verifiedFrame = QuantumRunner.Default.Game.Frames.Verified;
		FallGirl fallGirl = verifiedFrame.Get<FallGirl>(_root.EntityRef);
		RuntimePlayer runTimePlayer = verifiedFrame.GetRunTimePlayer(fallGirl.Player);
		myPlayer = fallGirl.Player;
		if (displayPlayerNames)
		{
			TextMeshProUGUI label = nameTag.GetComponent<TextMeshProUGUI>();
			string text = PlayerNameHelper.TrimUsername(runTimePlayer.Nickname);
			label.fontSize = 20f;
			label.text = text;
		}
		else
		{
			// The tag is still created with names hidden, because emotes and taunts are shown
			// through it.
			nameTag.GetComponent<TextMeshProUGUI>().text = "";
		}
		_myNickname = nameTag.transform as RectTransform;
		_myNickname.SetParent(_myCanvas, worldPositionStays: false);
		canvasGroup = _myNickname.GetComponent<CanvasGroup>();
		string skinID = runTimePlayer.SkinID;
		// Entities that are not players always get SKIN1, whatever their runtime player's skin is.
		if (!fallGirl.IsPlayer)
		{
			skinID = "SKIN1";
		}
		skinHelper.DisplaySkin(skinID);
		skinHelper.SetSkinnedQuality(SkinQuality.Bone1);
		skinHelper.DisplayColor(MonoSingleton<SkinManager>.Instance.GetSkinColor(runTimePlayer.colorID).color);
		footSteps.Set(runTimePlayer.FootstepID);
		MapConfig mapConfig = verifiedFrame.FindAsset<MapConfig>(verifiedFrame.Map.UserAsset.Id);
		// Team levels use a fresh copy of a team material: TeamID 1 gets team B, any other ID gets
		// team A.
		if (mapConfig.type == LevelType.TEAMS || mapConfig.type == LevelType.TEAM_ROCKET)
		{
			Material material = new Material(TeamAMaterial);
			if (fallGirl.TeamID == 1)
			{
				material = new Material(TeamBMaterial);
			}
			skinHelper.ChangeMaterial(material);
			if (mapConfig.type == LevelType.TEAM_ROCKET)
			{
				rocketDisplay = true;
				skinHelper.DisplayRocket();
				Animator.Play("BazookaHold", 2);
			}
		}
		// The shadow setting defaults to 1, the optimized blob shadow; see SetShadowQuality.
		SetShadowQuality(PlayerPrefs.GetInt("SHADOW_SETTING", 1));
		// Every view receives every event, so each handler filters by its own player or entity.
		QuantumEvent.Subscribe<EventPowerupCollected>(this, delegate(EventPowerupCollected e)
		{
			OnPowerupChanged(e.Player, e.PowerUp);
		});
		QuantumEvent.Subscribe<EventPlayerReset>(this, delegate(EventPlayerReset e)
		{
			OnPlayerReset(e.Player);
		});
		QuantumEvent.Subscribe<EventPlayerSpawn>(this, delegate(EventPlayerSpawn e)
		{
			OnPlayerSpawn(e.Player);
		});
		QuantumEvent.Subscribe<EventPlayerEmote>(this, delegate(EventPlayerEmote e)
		{
			OnPlayerEmote(e.Player, e.EmoteID);
		});
		QuantumEvent.Subscribe<EventRocketFired>(this, delegate(EventRocketFired e)
		{
			ShowPlayerRocketEffect(e.Player);
		});
	}

	/// <summary>
	/// A negative emote ID plays the Hugged state on layer 0 with no bubble; otherwise taunts show
	/// a taunt on the name tag, other emotes show their icon, and an animation plays only when the
	/// definition names a clip.
	/// </summary>
	public void OnPlayerEmote(EntityRef player, int emoteID)
	{
		if (player == _root.EntityRef)
		{
			if (emoteID >= 0)
			{
				EmoteDef emote = MonoSingleton<SkinManager>.Instance.GetEmote(emoteID);
				if (emote.type == EmoteDef.EmoteType.TAUNT)
				{
					_myNickname.GetComponent<PlayerNameHelper>().ShowTaunt();
				}
				else
				{
					_myNickname.GetComponent<PlayerNameHelper>().ShowEmote(emoteID);
				}
				if (!string.IsNullOrEmpty(emote.animationClip))
				{
					Animator.Play(emote.animationClip, emote.animationLayer);
				}
			}
			else
			{
				Animator.Play("Hugged", 0);
			}
		}
	}

	public void ShowPlayerRocketEffect(EntityRef player)
	{
		if (player == _root.EntityRef)
		{
			rocketParticles.Emit(12);
		}
	}

	/// <summary>
	/// Alpha is zeroed before the tag is destroyed, since the tag lives under a shared canvas and
	/// not under this object.
	/// </summary>
	private void OnDestroy()
	{
		if (canvasGroup != null)
		{
			canvasGroup.alpha = 0f;
		}
		if (_myNickname != null)
		{
			UnityEngine.Object.Destroy(_myNickname.gameObject);
		}
	}

	/// <summary>
	/// Undoes OnPlayerReset. The blob shadow returns only with setting 1 and not for the local
	/// player, whose mesh shadows SetLocalPlayer switched on; the bazooka pose is applied again on
	/// rocket levels.
	/// </summary>
	private void OnPlayerSpawn(PlayerRef playerID)
	{
		if (playerID == myPlayer)
		{
			NetUtils.SetActiveFast(skinHelper.gameObject, state: true);
			if (PlayerPrefs.GetInt("SHADOW_SETTING", 1) == 1 && !isLocal)
			{
				optimizedShadow.SetActive(value: true);
			}
			if (displayPlayerNames)
			{
				NetUtils.SetActiveFast(_myNickname.gameObject, state: true);
			}
			showFootsteps = true;
			effectRoot.SetActive(value: true);
			if (rocketDisplay)
			{
				skinHelper.DisplayRocket();
				Animator.Play("BazookaHold", 2);
			}
		}
	}

	/// <summary>
	/// Hides the skin, shadow, tag and effects and stops footsteps until the next spawn event for
	/// this player.
	/// </summary>
	private void OnPlayerReset(PlayerRef playerID)
	{
		if (playerID == myPlayer)
		{
			NetUtils.SetActiveFast(skinHelper.gameObject, state: false);
			NetUtils.SetActiveFast(optimizedShadow, state: false);
			NetUtils.SetActiveFast(_myNickname.gameObject, state: false);
			footSteps.SetEmission(enabled: false);
			showFootsteps = false;
			effectRoot.SetActive(value: false);
		}
	}

	/// <summary>
	/// 1 turns the blob shadow on and mesh shadows off, 2 does the reverse, and any other value
	/// changes nothing.
	/// </summary>
	private void SetShadowQuality(int quality)
	{
		if (quality == 1)
		{
			optimizedShadow.SetActive(value: true);
			skinHelper.SetShadowCasting(ShadowCastingMode.Off);
		}
		else if (quality == 2)
		{
			optimizedShadow.SetActive(value: false);
			skinHelper.SetShadowCasting(ShadowCastingMode.On);
		}
	}

	private void OnPowerupChanged(PlayerRef player, int powerup)
	{
		if (player == myPlayer)
		{
			skinHelper.DisplayPowerup((PowerupEnum)powerup);
		}
	}

	/// <summary>
	/// When the skin has a single material, every skinned renderer gets two: the first renderer's
	/// first material and SeeThroughMaterial. Skinning goes up to two bones and mesh shadows are
	/// forced on.
	/// </summary>
	public void SetLocalPlayer()
	{
		SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		bool hasMultipleMaterials = skinHelper.HasMultipleMaterials();
		if (renderers != null && renderers.Length != 0 && !hasMultipleMaterials)
		{
			Material[] materials = new Material[2]
			{
				renderers[0].materials[0],
				SeeThroughMaterial
			};
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
			{
				skinnedMeshRenderer.materials = materials;
			}
		}
		isLocal = true;
		_myNickname.GetComponent<PlayerNameHelper>().SetLocal();
		skinHelper.SetSkinnedQuality(SkinQuality.Bone2);
		SetShadowQuality(2);
	}

	private void UpdatePlayerName()
	{
		if (!displayPlayerNames && !displayPlayerEmotes && !isLocal)
		{
			canvasGroup.alpha = 0f;
			return;
		}
		Vector3 position = base.transform.localPosition;
		Camera main = Camera.main;
		Vector3 toAvatar = position - main.transform.position;
		if (Vector3.Dot(main.transform.forward, toAvatar) > 0f)
		{
			float maxAlpha = 0.8f;
			if (isLocal)
			{
				maxAlpha = 1f;
			}
			// Fades with distance: at 9 units or closer alpha is the maximum; at 10 units the
			// factor is 0.5, so a remote tag gets 0.4; from 11 units on it is 0, since Lerp
			// clamps.
			canvasGroup.alpha = Mathf.Lerp(maxAlpha, 0f, (toAvatar.magnitude - 9f) * 0.5f);
			Vector2 viewportPoint = main.WorldToViewportPoint(position);
			Vector2 size = _myCanvas.rect.size;
			// Viewport values from 0 to 1 become an anchored position centred on the canvas: x
			// 0.75 on an 800-wide canvas gives 0.75*800-400 = 200.
			Vector2 anchoredPosition = new Vector2(viewportPoint.x * size.x - size.x * 0.5f, viewportPoint.y * size.y - size.y * 0.5f);
			_myNickname.anchoredPosition = anchoredPosition + NicknameOffset;
		}
		else
		{
			// Behind the camera the projection would mirror onto the screen, so the tag is hidden
			// instead.
			canvasGroup.alpha = 0f;
		}
	}

	private bool IsVisible(Vector3 position)
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);
		// True inside the screen with a 20 px margin left, right and top, a bottom bound of y 29,
		// and only in front of the camera (z not negative).
		if (screenPoint.x >= -20f && screenPoint.y >= 29f && screenPoint.x <= Screen.width + 20f && screenPoint.y <= Screen.height + 20f && screenPoint.z >= 0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs after the Animator has posed the bones, so the spine and stun rotations below are added
	/// on top of the animated pose.
	/// </summary>
	private unsafe void LateUpdate()
	{
		Frame predictedFrame = QuantumRunner.Default.Game.Frames.Predicted;
		if (!predictedFrame.Exists(_root.EntityRef))
		{
			return;
		}
		// Off-screen avatars skip all animator work; only the tag and footsteps are turned off.
		if (!IsVisible(base.transform.position))
		{
			canvasGroup.alpha = 0f;
			footSteps.SetEmission(enabled: false);
			return;
		}
		FallGirl fallGirl = predictedFrame.Get<FallGirl>(_root.EntityRef);
		PhysicsBody3D physicsBody3D = predictedFrame.Get<PhysicsBody3D>(_root.EntityRef);
		Quantum.Input* playerInput = predictedFrame.GetPlayerInput(fallGirl.Player);
		// Horizontal physics speed, plus input magnitude once the game has started, so input alone
		// can raise speed while velocity is small.
		float speed = physicsBody3D.Velocity.XZ.Magnitude.AsFloat;
		if (predictedFrame.Global->GameStart)
		{
			speed += playerInput->MoveInput.Magnitude.AsFloat;
		}
		velocity = physicsBody3D.Velocity.ToUnityVector3();
		visualVelocity = Vector3.Lerp(visualVelocity, velocity, Time.deltaTime * 20f);
		// Grounded when the current flag is set or the OldGrounded count is above zero.
		grounded = fallGirl.OldGrounded > 0 || fallGirl.Grounded;
		groundedCount = fallGirl.OldGrounded;
		// Fires once when moving from air to ground after more than 0.4 s of falling: land sound
		// for the local player and 8 to 12 jump particles, since the int Range upper bound is
		// exclusive.
		if (grounded && !oldGrounded && fallTimer > 0.4f)
		{
			if (isLocal)
			{
				MonoSingleton<SoundManager>.Instance.OnPlayerLand(base.transform.position);
			}
			jumpParticles.Emit(Random.Range(8, 13));
		}
		float verticalSpeed = physicsBody3D.Velocity.Y.AsFloat;
		if (!grounded && verticalSpeed < 0f)
		{
			fallTimer += Time.deltaTime;
		}
		else
		{
			fallTimer = 0f;
		}
		// 3 seconds of jetpacking gives 1, and 1.5 s gives 0.5; the value is not clamped.
		rocketProgress = fallGirl.JetpackingTimer.AsFloat / 3f;
		// A running taunt zeroes speed, which stops footsteps and the run animation.
		if (fallGirl.TauntTimer > 0)
		{
			speed = 0f;
		}
		if (speed > 0.3f && grounded && showFootsteps)
		{
			footSteps.SetEmission(enabled: true);
		}
		else
		{
			footSteps.SetEmission(enabled: false);
		}
		if (fallGirl.EffectID >= 0)
		{
			footSteps.SetSurfaceEffect(fallGirl.EffectID);
		}
		else
		{
			footSteps.DisableSurfaceEffect();
		}
		// Falling needs more than 0.2 s of descent, so short drops keep the current animation.
		bool falling = verticalSpeed < 0f && !grounded && fallTimer > 0.2f;
		sliding = fallGirl.Sliding;
		jumping = fallGirl.Jumping;
		bool stunned = fallGirl.Stunned;
		// Slide and ragdoll states are forced with Play while their flags hold, in addition to the
		// bool parameters set below.
		if (sliding)
		{
			Animator.Play(slideAnimHash);
		}
		if (stunned)
		{
			Animator.Play(ragdollAnimHash);
		}
		Animator.SetBool(stunnedAnimID, stunned);
		Animator.SetBool(jumpingAnimID, jumping && !falling);
		Animator.SetBool(fallingAnimID, falling);
		Animator.SetBool(slidingAnimID, sliding);
		Vector3 groundNormal = fallGirl.groundNormal.ToUnityVector3();
		Vector3 slideForward = Vector3.up;
		// While sliding, the model eases at rate 5 toward lying along the ground, with forward
		// being the ground normal crossed with -right, up being the normal, combined with the body
		// rotation; otherwise its local rotation eases back to identity at rate 10.
		if (fallGirl.Sliding)
		{
			slideForward = Vector3.Cross(groundNormal, -Vector3.right);
			Animator.transform.rotation = Quaternion.Slerp(Animator.transform.rotation, Quaternion.LookRotation(slideForward, groundNormal) * base.transform.rotation, Time.deltaTime * 5f);
		}
		else
		{
			Animator.transform.localRotation = Quaternion.Slerp(Animator.transform.localRotation, Quaternion.identity, Time.deltaTime * 10f);
		}
		Animator.SetBool(groundedAnimID, grounded && !jumping);
		SurfaceDef surfaceDef = predictedFrame.FindAsset<SurfaceDef>(fallGirl.currentSurface);
		surfaceID = fallGirl.currentSurface.Value;
		// Example with bounds 0.5 and 1.3 and a surface multiplier of 1: speed 1.5 gives t 0.5 and
		// anim speed 0.9; from speed 3 on it stays at 1.3.
		if (speed > 0.1f && grounded)
		{
			Animator.SetFloat(velocityAnimID, speed);
			float runMultiplier = surfaceDef.RunAnimationMultiplier.AsFloat;
			Animator.speed = Mathf.Lerp(minAnimSpeed * runMultiplier, maxAnimSpeed * runMultiplier, speed / 3f * runMultiplier);
		}
		else
		{
			Animator.SetFloat(velocityAnimID, 0f);
			Animator.speed = 1f;
		}
		UpdatePlayerName();
		// Forward speed pitches the spine by -7 degrees per unit and sideways speed rolls it by 5,
		// so 2 units forward gives -14; no lean while sliding or slide dashing.
		float leanPitch = Vector3.Dot(visualVelocity, base.transform.forward) * -7f;
		float leanRoll = Vector3.Dot(visualVelocity, base.transform.right) * 5f;
		Quaternion lean = Quaternion.Euler(new Vector3(leanPitch, 0f, leanRoll));
		if (!sliding && !fallGirl.SlideDashing)
		{
			spine.rotation = spine.rotation * lean;
		}
		// Stored after the landing check so the next frame can detect the transition.
		oldGrounded = grounded;
		if (fallGirl.Stunned)
		{
			// Stunned bones lean 35 degrees per unit of velocity, clamped to ±65: 3 units forward
			// gives -105, clamped to -65.
			float stunPitch = Vector3.Dot(visualVelocity, base.transform.forward) * -35f;
			float stunRoll = Vector3.Dot(visualVelocity, base.transform.right) * 35f;
			Quaternion stunLean = Quaternion.Euler(new Vector3(Mathf.Clamp(stunPitch, -65f, 65f), 0f, Mathf.Clamp(stunRoll, -65f, 65f)));
			for (int i = 0; i < stunTransforms.Count; i++)
			{
				stunTransforms[i].rotation = stunTransforms[i].rotation * stunLean;
			}
		}
	}
}
