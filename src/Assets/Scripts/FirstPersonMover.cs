using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
#if UNITY_5_3 || UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif
using UnityEngine.Serialization;
using UnityEngine.UI;

public class FirstPersonMover : Character
{
	public float AttackSpeed;
	public float HorizontalMovementRequiredForSideStrike = 0.1f;
	public float RotationForSideStrike = 15f;
	public float CursorRotationSpeedHorizontal;
	public float CursorRotationSpeedVertical;
	public float CollisionRadius;
	public float VelocityKnockbackOnImpact;
	public float DistanceToKnockback;
	public float ArrowRotationPerScrollWheelDelta;
	public float BaseAnimatorRunSpeed = 2f;
	public CharacterModel CharacterModelPrefab;
	public Transform CameraHolderTransform;
	public Animator CameraHolderAnimator;
	public Camera PlayerCamera;
	public float MinCameraTilt;
	public float MaxCameraTilt;
	public Vector3 JumpVelocity;
	public float KickVelocityMagnitude;
	public float KickedVelocityMagnitude;
	public float MaxDistanceToKick;
	public float KickedTimeToStayDown;

	private bool _isMoving = false;
	private bool _isMovingForward = false;
	private bool _isMovingBack = false;
	private bool _isMovingRight = false;
	private bool _isMovingLeft = false;
	private Vector3 _moveDirection;
	private bool _isJumping;
	private bool _isKicking;
	private bool _isFalling;
	private bool _isOnFloorFromKick;
	private bool _isGettingUpFromKick;
	private bool _isAirCleaving;
	private float _moveSpeedMultiplier;
	private float _lastFloorColliderY;
	private bool _struckForwardRightLastTime;
	private ArrowProjectile _nockedArrow;
	private bool _isUnbalanced;
	private float _timeToRecoverFromKick;
	private float _timeToEngageTemporaryVelocity;
	private float _hitReactionsDisabledUntil;
	private WeaponType _currentWeapon;
	private WeaponType _currentWeaponToInitialize;
	private List<WeaponType> _equippedWeapons;
	private CharacterModel _characterModel;
	private EnergySource _energySource;
	private UpgradeCollection _upgradeCollection;
	private float _originalSwordBlockAreaScale;
	private SwordBlockArea _swordBlockArea;
	private Transform _cameraLookAtTarget;
	private float _cameraLookAtSpeedMultiplier;
	private float _lastAttackTime;
	private Transform _playerCameraParent;
	private float _timeBowDrawStarted;
	private WorldAudioSource _bowDrawSound;
	private int _lastAttackIDThatLanded = -1;
	private float _lastJumpTime;
	private float _rotatedYSwingSum;
	private float _cameraRotationOffset;
	private FacingDirection _kickDirection;
	private bool _isJetpackEngaged;
	private float _jetpackEnergyLeftToDrain;
	private bool _isSlowMoAiming;
	private float _slowMoAimEnergyDrain;

	protected override void Awake()
	{
		base.Awake ();

		_characterModel = Instantiate (CharacterModelPrefab);
		_characterModel.transform.SetParent (transform, false);
		_characterModel.transform.localPosition = Vector3.zero;
		_characterModel.transform.localEulerAngles = Vector3.zero;
		_characterModel.transform.localScale = Vector3.one;
		_characterModel.SetOwner (this);
		_characterModel.CreateKickProbes ();
		_moveSpeedMultiplier = 1f;
		_lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;

		if (_characterModel.SwordHitArea != null)
		{
			_characterModel.SwordHitArea.SetImmuneCharacter (this);
			_characterModel.SwordHitArea.SetDamageOrigin (this);
		}

		if (_characterModel.FloorCollider != null)
		{
			FloorTriggerProbe floorTriggerProbe = Instantiate (Singleton<EnemyFactory>.Instance.FloorTriggerProbePrefab);
			floorTriggerProbe.transform.SetParent (_characterModel.FloorCollider.parent, true);
			floorTriggerProbe.Initialize (this, _characterModel.FloorCollider.GetComponent<Collider>());
		}

		_energySource = GetComponent<EnergySource> ();
		_upgradeCollection = GetComponent<UpgradeCollection> ();
		_cameraLookAtSpeedMultiplier = 1f;

		if (PlayerCamera != null)
		{
			_playerCameraParent = PlayerCamera.transform.parent;
		}
	}

	protected override void Start()
	{
		_upgradeCollection.InitializeUpgrades ();

		_swordBlockArea = _characterModel.transform.GetComponentInChildren<SwordBlockArea>();
		_originalSwordBlockAreaScale = _swordBlockArea.transform.localScale.x;
		_equippedWeapons = new List<WeaponType>{ WeaponType.Sword };
		refreshUpgrades ();

		if (_currentWeaponToInitialize != WeaponType.None)
		{
			SetEquippedWeaponType (_currentWeaponToInitialize);
			_currentWeaponToInitialize = WeaponType.None;
		}


		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription> (GlobalEvents.UpgradeCompleted, onUpgradeCompleted);

		_characterModel.UpperAnimator.SetFloat ("AttackSpeed", AttackSpeed);

		base.Start ();
	}

	protected override void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription> (GlobalEvents.UpgradeCompleted, onUpgradeCompleted);

		base.OnDestroy ();
	}

	private void onUpgradeCompleted(UpgradeDescription upgrade)
	{
		refreshUpgrades ();
	}

	private void refreshUpgrades()
	{
		if (!IsAlive ())
		{
			return;
		}

		if (_energySource != null && IsPlayer)
		{
			_energySource.SetMaxEnergy (_upgradeCollection.GetUpgradedInt (UpgradeType.EnergyCapacity, 1f));
			_energySource.SetFillRateMultiplier (_upgradeCollection.GetUpgradedFloat (UpgradeType.EnergyRecharge, 1f));
		}

		if (_upgradeCollection.HasUpgrade (UpgradeType.BowUnlock) && !_equippedWeapons.Contains (WeaponType.Bow) && _characterModel.BowTransform != null &&
			!_characterModel.BowTransform.GetComponent<WeaponModel>().IsWeaponDropped())
		{
			_equippedWeapons.Add (WeaponType.Bow);
		}

		BlockSwordsUpgrade blockSwordsUpgrade = _upgradeCollection.GetUpgrade<BlockSwordsUpgrade> (UpgradeType.BlockSwords);
		if (blockSwordsUpgrade != null && _swordBlockArea != null)
		{
			_swordBlockArea.transform.localScale = new Vector3 (blockSwordsUpgrade.BlockAreaScale * _originalSwordBlockAreaScale, _swordBlockArea.transform.localScale.y, _swordBlockArea.transform.localScale.z);
		}
	}

	public bool HasUpgrade(UpgradeType upgradeType)
	{
		return _upgradeCollection.HasUpgrade (upgradeType);
	}

	public T GetUpgrade<T>(UpgradeType upgradeType) where T : UpgradeDescription
	{
		return _upgradeCollection.GetUpgrade<T> (upgradeType);
	}

	public EnergySource GetEnergySource()
	{
		return _energySource;
	}

	public bool IsMoving()
	{
		return _isMoving;
	}

	public bool IsJumping()
	{
		return _isJumping;
	}

	public bool IsJetpackEngaged()
	{
		return _isJetpackEngaged;
	}

	public bool IsOnFloorFromKick()
	{
		return _isOnFloorFromKick;
	}

	public Vector3 GetFacingDirection()
	{
		return CameraHolderTransform.forward;
	}

	public CharacterModel GetCharacterModel()
	{
		return _characterModel;
	}

	protected override void Update()
	{
		base.Update ();

		if (!IsAlive () || _characterModel == null)
		{
			return;
		}
			

		if (_isUnbalanced || (_characterModel.SwordHitArea != null && _characterModel.SwordHitArea.IsCuttingEnabled()) || _isKicking)
		{
			AnimatorStateInfo stateInfo = GetCurrentAnimatorStateInfo ();
			if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.Idle.Idle_Sword") || stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.Idle.Idle_Bow"))
			{
				_isUnbalanced = false;
				if (_characterModel.SwordHitArea != null)
				{
					_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
				}
				_isKicking = false;
			}
		}

		bool useMoveControls = false;
		_moveDirection = Vector3.zero;
		_isMovingForward = false;
		_isMovingBack = false;
		_isMovingRight = false;
		_isMovingLeft = false;

		if (!_isOnFloorFromKick && !_isFalling)
		{
			if (!_isJetpackEngaged)
			{
				if (_upKeyDown)
				{
					_moveDirection += transform.forward;
					useMoveControls = true;
					_isMovingForward = true;
				}
				else if (_downKeyDown)
				{
					_moveDirection -= transform.forward;
					useMoveControls = true;
					_isMovingBack = true;
				}
			}

			if (_rightKeyDown)
			{
				_moveDirection += transform.right;
				_isMovingRight = !useMoveControls;
				useMoveControls = true;
			}
			else if (_leftKeyDown)
			{
				_moveDirection -= transform.right;
				_isMovingLeft = !useMoveControls;
				useMoveControls = true;
			}
		}

		if (_isOnFloorFromKick && !_isGettingUpFromKick && Time.time > _timeToRecoverFromKick)
		{
			float schedule = 0f;
			if (_upKeyDown || _attackKeyDown)
			{
				_characterModel.PlayUpper ("Fallen_RollUp");
				_characterModel.PlayLegs ("Fallen_RollUp");
				_temporaryVelocity = transform.forward * 25f;
				_distanceLeftToKnockBack = 2f;
				_timeToEngageTemporaryVelocity = Time.time + 0.6f;
				_isGettingUpFromKick = true;
				schedule = 1f;
			}
			if (_rightKeyDown)
			{
				_characterModel.PlayUpper ("Fallen_RollRight");
				_characterModel.PlayLegs ("Fallen_RollRight");
				_isGettingUpFromKick = true;
				_temporaryVelocity = transform.right * 25f;
				_distanceLeftToKnockBack = 10f;
				schedule = 0.8f;
			}
			if (_leftKeyDown)
			{
				_characterModel.PlayUpper ("Fallen_RollLeft");
				_characterModel.PlayLegs ("Fallen_RollLeft");
				_isGettingUpFromKick = true;
				_temporaryVelocity = -transform.right * 25f;
				_distanceLeftToKnockBack = 10f;
				schedule = 0.8f;
			}
			if (_downKeyDown)
			{
				_characterModel.PlayUpper ("Fallen_RollBack");
				_characterModel.PlayLegs ("Fallen_RollBack");
				_isGettingUpFromKick = true;
				_temporaryVelocity = -transform.forward * 25f;
				_distanceLeftToKnockBack = 10f;
				schedule = 1f;
				_timeToEngageTemporaryVelocity = Time.time + 0.3f;
			}
			if (_isGettingUpFromKick)
			{
				Singleton<DelegateScheduler>.Instance.Schedule (() =>
				{
					_isOnFloorFromKick = false;
					_isGettingUpFromKick = false;
				}, schedule);
			}
		}

		_moveDirection.Normalize();

		if (_jetpackKeyDown && !_isJetpackEngaged && !_isFalling && !_isOnFloorFromKick && HasUpgrade(UpgradeType.Jetpack))
		{
			JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade>(UpgradeType.Jetpack);
			if (jetpackUpgrade != null)
			{
				if (_energySource == null || _energySource.CanConsume(jetpackUpgrade.MinEnergyToActivate))
				{
					SetJetpackEngaged(true, jetpackUpgrade);
				}
				else if (IsPlayer)
				{
					Singleton<GlobalEventManager>.Instance.Dispatch<float> (GlobalEvents.InsufficientEnergyAttempt, jetpackUpgrade.MinEnergyToActivate);
				}
			}
		}

		if (_horizontalCursorMovement != 0f && !_isAirCleaving)
		{
			if (!_isOnFloorFromKick || _isGettingUpFromKick)
			{
				float diffHorizontal = _horizontalCursorMovement * CursorRotationSpeedHorizontal;
				transform.localEulerAngles += new Vector3 (0f, diffHorizontal, 0f);
				_rotatedYSwingSum += diffHorizontal;
			}
		}

		_horizontalCursorMovements [_horizontalMeasurementIndex] = _horizontalCursorMovement;
		_horizontalMeasurementIndex++;
		if (_horizontalMeasurementIndex >= _horizontalCursorMovements.Count)
		{
			_horizontalMeasurementIndex = 0;
		}

		if (_jumpKeyDown && !_isOnFloorFromKick && !_isFalling && !_isJumping)
		{
			TriggerJump (JumpVelocity);
			Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.JumpUp, transform, 0f, false);
		}

		float newTiltDegrees = CameraHolderTransform.localEulerAngles.x + _verticalCursorMovement * CursorRotationSpeedVertical;

		if (newTiltDegrees > 180f)
		{
			newTiltDegrees -= 360f;
		}

		if (newTiltDegrees < -180f)
		{
			newTiltDegrees += 360f;
		}

		newTiltDegrees = Mathf.Max (MinCameraTilt, newTiltDegrees);
		newTiltDegrees = Mathf.Min (MaxCameraTilt, newTiltDegrees);
			
		float modelYRotationTargetValue = getRotationDiffFromMove (useMoveControls, _isMovingBack, _isMovingForward, _isMovingLeft, _isMovingRight, _moveDirection);

		if (_isMoving && !useMoveControls)
		{
			_isMoving = false;
		}
		else if (!_isMoving && useMoveControls)
		{
			_isMoving = true;

			modelYRotationTargetValue = 0f;
			_characterModel.transform.localEulerAngles = Vector3.zero;
		}

		if (_isFalling || _isOnFloorFromKick || _isAirCleaving || _isJetpackEngaged)
		{
			modelYRotationTargetValue = 0f;
			_characterModel.transform.localEulerAngles = Vector3.zero;
		}
		else if (_isKicking)
		{
			if (_kickDirection == FacingDirection.BackLeft || _kickDirection == FacingDirection.ForwardRight)
			{
				modelYRotationTargetValue = -45;
			}
			else if (_kickDirection == FacingDirection.ForwardLeft || _kickDirection == FacingDirection.BackRight)
			{
				modelYRotationTargetValue = 45;
			}
			else
			{
				modelYRotationTargetValue = 0;
			}
		}

		float newTiltYDegrees = CameraHolderTransform.localEulerAngles.y;
		float newYRotationOffset = 0f;

		if (_cameraLookAtTarget != null)
		{
			float rotationYFromDirection = WorldQueries.GetRotationYFromDirection (_cameraLookAtTarget.position - transform.position);
			newYRotationOffset = Mathf.DeltaAngle (transform.eulerAngles.y, rotationYFromDirection);
		}

		float deltaTime = Time.timeScale == 0f ? 1f/60f : Time.deltaTime;

		newTiltYDegrees += 4f * deltaTime * Mathf.DeltaAngle (CameraHolderTransform.localEulerAngles.y, newYRotationOffset) * _cameraLookAtSpeedMultiplier;


		float modelYturnIncrementMultiplier = _isKicking ? 0.25f : 0.05f;

		_characterModel.transform.localEulerAngles += new Vector3 (0f, Mathf.DeltaAngle (_characterModel.transform.localEulerAngles.y, modelYRotationTargetValue) * modelYturnIncrementMultiplier, 0f);
		CameraHolderTransform.localEulerAngles = new Vector3 (newTiltDegrees, newTiltYDegrees, 0f);

		_characterModel.TorsoTransform.localEulerAngles = new Vector3 (newTiltDegrees, -_characterModel.transform.localEulerAngles.y, 0f);
		_characterModel.SpineTransform.localEulerAngles = _characterModel.LegsTransform.localEulerAngles;
		_characterModel.SpineTransform.localPosition = _characterModel.LegsTransform.localPosition;

		_rotatedYSwingSum *= 1f - Time.deltaTime * 2f;

		if (!_isOnFloorFromKick && !_isKicking)
		{
			if (_secondAttackKeyDown && !IsSwingingSword() && HasUpgrade (UpgradeType.KickUnlock) && _nockedArrow == null)
			{
				string handPartName = _currentWeapon == WeaponType.Bow ? "_Bow" : "_Sword";

				if (_isJetpackEngaged)
				{
					_characterModel.PlayLegs ("KickJetpackSideLeft");
					_characterModel.PlayUpper ("KickJetpackSideLeft_Sword");
					_kickDirection = FacingDirection.Forward;
				}
				else if (_leftKeyDown && !_upKeyDown && !_downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideLeft");
					_characterModel.PlayUpper ("KickSideLeft" + handPartName);
					_temporaryVelocity = -transform.right * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.Left;
				}
				else if (_rightKeyDown && !_upKeyDown && !_downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideRight");
					_characterModel.PlayUpper ("KickSideRight" + handPartName);
					_temporaryVelocity = transform.right * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.Right;
				}
				else if (_rightKeyDown && _upKeyDown && !_downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideRight");
					_characterModel.PlayUpper ("KickSideRight" + handPartName);
					_temporaryVelocity = (transform.forward + transform.right).normalized * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.ForwardRight;
				}
				else if (_leftKeyDown && _upKeyDown && !_downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideLeft");
					_characterModel.PlayUpper ("KickSideLeft" + handPartName);
					_temporaryVelocity = (transform.forward - transform.right).normalized * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.ForwardLeft;
				}
				else if (_leftKeyDown && _downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideLeft");
					_characterModel.PlayUpper ("KickSideLeft" + handPartName);
					_temporaryVelocity = (-transform.forward - transform.right).normalized * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.BackLeft;
				}
				else if (_rightKeyDown && _downKeyDown)
				{
					_characterModel.PlayLegs ("KickSideRight");
					_characterModel.PlayUpper ("KickSideRight" + handPartName);
					_temporaryVelocity = (-transform.forward + transform.right).normalized * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.BackRight;
				}
				else if (_downKeyDown)
				{
					_characterModel.PlayLegs ("KickBackSideRight");
					_characterModel.PlayUpper ("KickSideRight" + handPartName);
					_temporaryVelocity = -transform.forward * 13f;
					_distanceLeftToKnockBack = 0.5f;
					_kickDirection = FacingDirection.Back;
				}
				else
				{
					_characterModel.PlayLegs ("KickForwardSideLeft");
					_characterModel.PlayUpper ("KickSideLeft" + handPartName);
					_temporaryVelocity = transform.forward * 13f;
					_distanceLeftToKnockBack = 1f;
					_kickDirection = FacingDirection.Forward;
				}

				Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.KickSwoosh, transform, 0f, false);

				_isKicking = true;
			}


			if (_currentWeapon == WeaponType.Sword)
			{
				if (!_isUnbalanced)
				{
					if (_attackKeyDown && !_isAirCleaving && !_characterModel.SwordHitArea.IsCuttingEnabled() && Time.time > _lastAttackTime + 0.3f)
					{
						_characterModel.PlayUpper ("ReadyStrike");
						_lastAttackTime = Time.time;

						Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.BeginSwordSwings, _characterModel.SwordTransform, 0f, false);

						if (_isJumping && !_rightKeyDown && !_leftKeyDown && !_isJetpackEngaged)
						{
							_isAirCleaving = true;
							_characterModel.SetUpperBool ("StrikeAirCleave", true);
						}
						_struckForwardRightLastTime = !_struckForwardRightLastTime;
					}
					if (!_isAirCleaving && (_rightKeyDown || _leftKeyDown))
					{
						if (_horizontalCursorMovement == 0)
						{
							_characterModel.SetUpperBool ("StrikeLeft", _rightKeyDown);
							_characterModel.SetUpperBool ("StrikeRight", _leftKeyDown && !_rightKeyDown);
						}
						else
						{
							_characterModel.SetUpperBool ("StrikeRight", _horizontalCursorMovement > 0);
							_characterModel.SetUpperBool ("StrikeLeft", _horizontalCursorMovement < 0);
						}
					}
					else
					{
						_characterModel.SetUpperBool ("StrikeRight", false);
						_characterModel.SetUpperBool ("StrikeLeft", false);
					}
				}
			}
			else if (_currentWeapon == WeaponType.Bow)
			{
				if (_attackKeyHeld || _attackKeyDown)
				{
					if (_nockedArrow == null)
					{
						if (_energySource != null && !_energySource.CanConsume(Singleton<ProjectileManager>.Instance.ArrowEnergyCost))
						{
							if (IsPlayer && _attackKeyDown)
							{
								Singleton<GlobalEventManager>.Instance.Dispatch<float> (GlobalEvents.InsufficientEnergyAttempt, Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
							}
						}
						else
						{
							if (_energySource != null)
							{
								_energySource.Consume (Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
							}
							_bowDrawSound = Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.BowDraw, _characterModel.BowTransform, 0f, false);
							_characterModel.PlayUpper ("Bow_DrawBack");
							_characterModel.ArrowHolder.gameObject.SetActive (true);
							_nockedArrow = Singleton<ProjectileManager>.Instance.CreateInactiveArrow ();
							_nockedArrow.transform.SetParent (_characterModel.ArrowHolder, false);
							_nockedArrow.transform.localPosition = Vector3.zero;
							_nockedArrow.transform.localEulerAngles = Vector3.zero;
							_nockedArrow.SetBladeWidth (_upgradeCollection.GetUpgradedFloat (UpgradeType.ArrowWidth, 1f));
							if (CameraHolderAnimator != null)
							{
								_distanceLeftToKnockBack += 1.5f;
								_temporaryVelocity = -transform.right * 4.5f;
								CameraHolderAnimator.SetBool ("HasNockedArrow", true);
							}
							_characterModel.SetUpperBool ("HasNockedArrow", true);
							_timeBowDrawStarted = Time.time;
							if (IsPlayer)
							{
								AimTimeUpgrade aimTimeUpgrade = GetUpgrade<AimTimeUpgrade> (UpgradeType.AimTime);
								if (aimTimeUpgrade != null)
								{
									_isSlowMoAiming = true;
									_slowMoAimEnergyDrain = aimTimeUpgrade.EnergyDrainPerSecond;
									Singleton<TimeManager>.Instance.SetBaseTimeScale (aimTimeUpgrade.NewTimeScale);

									_characterModel.SetUpperFloat ("BowDrawMultiplier", 1f / aimTimeUpgrade.NewTimeScale);

									AmplifyColorSwapper swapper = Camera.main.GetComponent<AmplifyColorSwapper> ();
									if (swapper != null)
									{
										swapper.SwapColorToTimeSlowed ();
									}
								}
							}
						}
					}
					else if (_scrollWheelDelta != 0f)
					{
						_nockedArrow.transform.localEulerAngles += new Vector3 (0f, 0f, _scrollWheelDelta * ArrowRotationPerScrollWheelDelta);
					}
				}
				else if (_attackKeyUp)
				{
					if (_nockedArrow != null)
					{
						if (Time.time - _timeBowDrawStarted < 0.2f * Time.timeScale)
						{
							if (_energySource != null)
							{
								_energySource.Credit (Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
							}
							if (_bowDrawSound != null && _bowDrawSound.gameObject.activeSelf)
							{
								_bowDrawSound.StopPlaying ();
								_bowDrawSound = null;
							}
							Destroy (_nockedArrow.gameObject);
							_nockedArrow = null;
							_characterModel.SetUpperBool ("HasNockedArrow", false);
							if (CameraHolderAnimator != null)
							{
								CameraHolderAnimator.SetBool ("HasNockedArrow", false);
							}
							if (IsPlayer)
							{
								Singleton<GameUIRoot>.Instance.EnergyUI.SetErrorLabelVisible ("Hold to draw...");
							}
						}
						else
						{
							_characterModel.PlayUpper ("Bow_Release");
							_characterModel.SetUpperBool ("HasNockedArrow", false);
							_characterModel.ArrowHolder.gameObject.SetActive (false);
							_nockedArrow.transform.SetParent (Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
							Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.BowRelease, _characterModel.BowTransform, 0f, false);
							_bowDrawSound = null;
							if (CameraHolderAnimator != null)
							{
								Vector3 centerOfScreen = CameraHolderTransform.GetChild (0).transform.position;
								Vector3 arrowStart = centerOfScreen + 0.5f * CameraHolderTransform.forward * (_characterModel.ArrowHolder.position - centerOfScreen).magnitude;

								_nockedArrow.StartFlying (arrowStart, CameraHolderTransform.forward, !IsPlayer, this);
							}
							else
							{
								_nockedArrow.StartFlying (_characterModel.ArrowHolder.position, CameraHolderTransform.forward, !IsPlayer, this);
							}

							SingleValueFloatUpgrade seekingArrowsUpgrade = GetUpgrade<SingleValueFloatUpgrade> (UpgradeType.SeekingArrows);
							if (seekingArrowsUpgrade != null)
							{
								_nockedArrow.SetSeekTargetAtSpeed (seekingArrowsUpgrade.Value);
							}
							_nockedArrow = null;
							if (CameraHolderAnimator != null)
							{
								_distanceLeftToKnockBack += 1.5f;
								_temporaryVelocity = transform.right * 4.5f;
								CameraHolderAnimator.SetBool ("HasNockedArrow", false);
							}
						}
						stopSlowMoAiming ();
					}
				}
			}
		}

		_characterModel.SetUpperBool ("IsMoving", _isMoving);
		_characterModel.SetLegsBool("IsMoving", _isMoving);

		_characterModel.SetUpperBool ("IsMovingForward", _isMovingForward);
		_characterModel.SetUpperBool ("IsMovingBack", _isMovingBack);
		_characterModel.SetUpperBool ("IsMovingLeft", _isMovingLeft);
		_characterModel.SetUpperBool ("IsMovingRight", _isMovingRight);

		_characterModel.SetLegsBool ("IsMovingForward", _isMovingForward);
		_characterModel.SetLegsBool ("IsMovingBack", _isMovingBack);

		_downKeyDown = false;
		_upKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
		_jumpKeyDown = false;
		_verticalCursorMovement = 0f;
		_horizontalCursorMovement = 0f;
		_jetpackKeyDown = false;
	}

	private void stopSlowMoAiming()
	{
		if (_isSlowMoAiming)
		{
			_isSlowMoAiming = false;
			Singleton<TimeManager>.Instance.SetBaseTimeScale (1f);
			_characterModel.SetUpperFloat ("BowDrawMultiplier", 1f);

			AmplifyColorSwapper swapper = Camera.main.GetComponent<AmplifyColorSwapper>();
			if (swapper != null)
			{
				swapper.SwapColorToArena ();
			}

		}
	}

	public void TriggerJump(Vector3 jumpVelocity)
	{
		OnTouchedFloor ();

		_isJumping = true;
		_lastJumpTime = Time.time;
		GetComponent<Rigidbody>().velocity = jumpVelocity;
		_characterModel.SetLegsBool("IsJumping", true);
		_characterModel.SetUpperBool("IsJumping", true);

		if (!_isJetpackEngaged && !_isOnFloorFromKick && !_isFalling)
		{
			_characterModel.PlayLegs ("Jump");
		}
	}

	protected void FixedUpdate()
	{
		if (!IsAlive ())
		{
			return;
		}

		float newFloorY = _characterModel.FloorCollider.localPosition.y;
		float floorYDiff = newFloorY - _lastFloorColliderY;

		if (floorYDiff < 0f)
		{
			transform.position += new Vector3 (0f, -floorYDiff, 0f);
		}

		_lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;

		if (!_isFalling)
		{
			if (_isMoving || _temporaryVelocity.magnitude > 0f || _isJetpackEngaged)
			{
				float fixedWalkSpeedUnits = Time.deltaTime * MaxSpeed * _moveSpeedMultiplier;
				Vector3 dirVelocity = _moveDirection * fixedWalkSpeedUnits;
				Vector3 actualMoveVector = transform.position + (dirVelocity);

				if (_distanceLeftToKnockBack > 0f && Time.time > _timeToEngageTemporaryVelocity)
				{
					_distanceLeftToKnockBack -= _temporaryVelocity.magnitude * Time.deltaTime;
					actualMoveVector += _temporaryVelocity * Time.deltaTime;
				}

				if (_isJetpackEngaged)
				{
					JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade> (UpgradeType.Jetpack);
					actualMoveVector += jetpackUpgrade.TravelVelocity * Time.deltaTime * transform.forward;

					if (_jetpackEnergyLeftToDrain <= 0f)
					{
						if (_jetpackKeyDown)
						{
							_jetpackEnergyLeftToDrain += jetpackUpgrade.EnergyToDrain;
							if (_energySource != null)
							{
								_jetpackEnergyLeftToDrain = Mathf.Min (_energySource.GetCurrentEnergy (), _jetpackEnergyLeftToDrain);
							}
						}
						else
						{
							SetJetpackEngaged (false);
						}
					}
					else
					{
						float energyDrained = jetpackUpgrade.EnergyDrainPerSecond * Time.deltaTime;
						if (_energySource != null)
						{
							if (_energySource.CanConsume (energyDrained))
							{
								_energySource.Consume (energyDrained);
							}
							else
							{
								SetJetpackEngaged (false);
							}
						}
						_jetpackEnergyLeftToDrain -= energyDrained;
					}
				}

				transform.position = actualMoveVector;

				_temporaryVelocity *= 1f - Time.deltaTime;
				if (_temporaryVelocity.magnitude < 0.05f)
				{
					_temporaryVelocity = Vector3.zero;
				}
			}
		}

		if (_isSlowMoAiming)
		{
			float amountToDrain = _slowMoAimEnergyDrain * Time.fixedDeltaTime;
			if (_energySource.CanConsume (amountToDrain))
			{
				_energySource.Consume (amountToDrain);
			}
			else
			{
				stopSlowMoAiming ();
			}
		}
	}

	public float GetRotatedYSwingSum()
	{
		return _rotatedYSwingSum;
	}

	public float GetHorizontalCursorMovementSum()
	{
		float total = 0f;
		for (int i = 0; i < _horizontalCursorMovements.Count; i++)
		{
			total += _horizontalCursorMovements [i];
		}
		return total;
	}

	public void SetCameraLookAtSpeedMultiplier(float value)
	{
		_cameraLookAtSpeedMultiplier = value;
	}

	public void SetCameraLookAtTarget(Transform target)
	{
		_cameraLookAtTarget = target;
	}

	public void ClearCameraLookAtTarget()
	{
		_cameraLookAtTarget = null;
	}

	public void OnKickProbeCollidedWith(Collider collider)
	{
		if (collider.attachedRigidbody != null && collider.attachedRigidbody.gameObject != gameObject)
		{
			Character character = collider.attachedRigidbody.GetComponent<Character>();
			if (character != null)
			{
				FirstPersonMover playerMover = character.GetComponent<FirstPersonMover> ();
				if (playerMover != null && playerMover.IsAlive())
				{
					if (playerMover._isFalling || playerMover.IsOnFloorFromKick())
					{
						return;
					}
					
					Vector3 kickVector = getKickVector ();

					GetComponent<Rigidbody> ().velocity = KickVelocityMagnitude * (transform.up - kickVector).normalized;

					float kickPower = _upgradeCollection.GetUpgradedFloat (UpgradeType.KickPower, 1f);
					playerMover.SendFalling (kickVector, kickPower);

					Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.KickImpact, transform, 0f, false);
					Singleton<CameraShaker>.Instance.ShakeCamera (0.1f, 0.2f);
				}
				else
				{
					GarbageTarget garbageTarget = collider.attachedRigidbody.GetComponent<GarbageTarget>();
					if (garbageTarget != null && garbageTarget.State == GarbageState.ReadyToCollect)
					{
						Vector3 kickVector = getKickVector();
						collider.attachedRigidbody.velocity = (kickVector + transform.up * 0.75f) * KickedVelocityMagnitude;

						Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.KickImpact, transform, 0f, false);
					}
				}
			}
		}
	}

	private Vector3 getKickVector()
	{
		Vector3 kickVector;
		if (_kickDirection == FacingDirection.Left)
		{
			kickVector = -transform.right;
		}
		else if (_kickDirection == FacingDirection.Right)
		{
			kickVector = transform.right;
		}
		else if (_kickDirection == FacingDirection.Back)
		{
			kickVector = -transform.forward;
		}
		else if (_kickDirection == FacingDirection.ForwardLeft)
		{
			kickVector = (transform.forward - transform.right).normalized;
		}
		else if (_kickDirection == FacingDirection.ForwardRight)
		{
			kickVector = (transform.forward + transform.right).normalized;
		}
		else if (_kickDirection == FacingDirection.BackLeft)
		{
			kickVector = (-transform.forward - transform.right).normalized;
		}
		else if (_kickDirection == FacingDirection.BackRight)
		{
			kickVector = (-transform.forward + transform.right).normalized;
		}
		else
		{
			kickVector = transform.forward;
		}

		return kickVector;
	}

	public void KnockBackCharacter(Vector3 velocity, float distance)
	{
		_distanceLeftToKnockBack += distance;
		velocity.y = 0f;
		_temporaryVelocity = velocity;
	}

	public float GetTilt()
	{
		return CameraHolderTransform.localEulerAngles.x;
	}

	public void SendFalling(Vector3 direction, float powerMultiplier)
	{
		_isFalling = true;
		_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
		_characterModel.PlayLegs ("FallDown_Intro");
		_characterModel.SetLegsBool("IsFalling", true);
		_characterModel.PlayUpper ("FallDown_Intro");
		_characterModel.SetUpperBool("IsFalling", true);
		SetJetpackEngaged (false);
		stopSlowMoAiming ();
		unEquipNockedArrow ();

		transform.eulerAngles = new Vector3 (0f, WorldQueries.GetRotationYFromDirection (direction) + 180f, 0f);
		Vector3 velocity = powerMultiplier * KickedVelocityMagnitude * (direction + Vector3.up * 0.5f).normalized;
		transform.position += velocity.normalized * 2f;
		GetComponent<Rigidbody> ().velocity = velocity;

		_isOnFloorFromKick = true;
		float stayDownDuration = _upgradeCollection.GetUpgradedFloat (UpgradeType.GetUp, KickedTimeToStayDown);
		_timeToRecoverFromKick = Time.time + stayDownDuration;
	}

	public void SetJetpackEngaged(bool engaged, JetpackUpgrade jetpackUpgrade = null)
	{
		_isJetpackEngaged = engaged;
		_characterModel.SetLegsBool ("IsJetPackEngaged", engaged);
		_characterModel.SetUpperBool ("IsJetPackEngaged", engaged);
		_characterModel.SetLeftLegKickProbeEnabled (false);
		_characterModel.SetRightLegKickProbeEnabled (false);

		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.SetBool ("HasJetPack", engaged);
		}
		if (engaged)
		{
			if (_energySource != null)
			{
				_jetpackEnergyLeftToDrain = Mathf.Min (_energySource.GetCurrentEnergy (), jetpackUpgrade.EnergyToDrain);
			}
			else
			{
				_jetpackEnergyLeftToDrain = jetpackUpgrade.EnergyToDrain;
			}
			_characterModel.PlayLegs ("Jetpack_Idle");
			GetComponent<Rigidbody> ().useGravity = !jetpackUpgrade.DisableGravity;
		}
		else
		{
			GetComponent<Rigidbody> ().useGravity = true;
		}

		if (_characterModel.JetpackVFX != null)
		{
			_characterModel.JetpackVFX.SetVFXActive (engaged);
		}

		if (IsPlayer)
		{
			if (engaged)
			{
				Singleton<GlobalEventManager>.Instance.Dispatch (GlobalEvents.PlayerJetpackEngaged);
			}
			else
			{
				Singleton<GlobalEventManager>.Instance.Dispatch (GlobalEvents.PlayerJetpackDisengaged);
			}
		}
	}

	private bool hasCollisionInDirection(Vector3 probeDirection, Vector3 desiredMoveVector)
	{
		return false;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!IsAlive ())
		{
			return;
		}

		if (!IsPlayer && _isFalling && Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel (UpgradeType.KickPower) >= 1)
		{
			FirstPersonMover firstPersonMover = collision.gameObject.GetComponent<FirstPersonMover> ();
			if (firstPersonMover != null && firstPersonMover.IsPlayer == IsPlayer && firstPersonMover.IsAlive() && !firstPersonMover.HasFallenDown())
			{
				firstPersonMover.SendFalling (GetComponent<Rigidbody> ().velocity, 1f);
			}
		}
	}

	public void OnTouchedFloor()
	{
		if (Time.time - _lastJumpTime < 0.2f)
		{
			return;
		}

		if (_isJumping)
		{
			_isJumping = false;
			_characterModel.SetLegsBool("IsJumping", false);
			_characterModel.SetUpperBool("IsJumping", false);
		}
		if (_isFalling)
		{
			_characterModel.SetLegsBool ("IsFalling", false);
			_characterModel.SetUpperBool ("IsFalling", false);
			_isFalling = false;
		}
		stopAirCleavingIfActive ();
	}

	private void stopAirCleavingIfActive()
	{
		if (_isAirCleaving)
		{
			_isAirCleaving = false;
			_characterModel.SetUpperBool ("StrikeAirCleave", false);
		}
	}

	public void OnSwordCutFinished()
	{
		_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
	}
	public void OnSwordSwingStarted()
	{
		if (!HasFallenDown ())
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled (true);
			AnimatorStateInfo stateInfo = GetCurrentAnimatorStateInfo ();
			if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeRight") || stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeLeft"))
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.SwordSwingHorizontal, _characterModel.SwordTransform, 0f, false);
			}
			else if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeAirCleave"))
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.SwordSwingAirCleave, _characterModel.SwordTransform, 0f, false);
			}
			else
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.SwordSwingsVertical, _characterModel.SwordTransform, 0f, false);
			}
		}
	}

	public override void OnBodyPartsDamaged (MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact, Character damageOrigin)
	{
		if (!IsAlive ())
		{
			return;
		}

		base.OnBodyPartsDamaged (damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);

		_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);

		if (damagedBodyPart.PartType == MechBodyPartType.Head)
		{
			_isAlive = false;
		}

		bool allowImpactReaction = true;

		for (int i = 0; i < disconnectedBodyParts.Count; i++)
		{
			MechBodyPart disconnectedBodyPart = disconnectedBodyParts[i];
			_damagedBodyParts [disconnectedBodyPart.PartType] = true;

			if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm || disconnectedBodyPart.PartType == MechBodyPartType.Head ||
				disconnectedBodyPart.PartType == MechBodyPartType.Spine ||
				(IsDamaged (MechBodyPartType.LeftLeg) && IsDamaged(MechBodyPartType.RightLeg)))
			{
				_isAlive = false;
			}
			
			if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm)
			{
				dropWeapon (WeaponType.Sword);
			}
			if (disconnectedBodyPart.PartType == MechBodyPartType.LeftArm)
			{
				if (!IsPlayer && GetEquippedWeaponType () == WeaponType.Bow)
				{
					_isAlive = false;
				}
				dropWeapon (WeaponType.Bow);

				if (_isAlive && _equippedWeapons.Contains (WeaponType.Sword))
				{
					Singleton<DelegateScheduler>.Instance.Schedule (() => {
						if (_currentWeapon == WeaponType.None)
						{
							SetEquippedWeaponType (WeaponType.Sword);
						}
					}, 1.5f);

					if (!HasFallenDown ())
					{
						_characterModel.PlayUpper ("DroppedBow_SwitchToSword");
						_hitReactionsDisabledUntil = Time.time + 1f;
						allowImpactReaction = false;
					}
				}
			}
		}

		if (impactDirection.y < 0f)
		{
			impactDirection.y = 0f;
		}

		if (knockbackOnImpact)
		{
			_distanceLeftToKnockBack = DistanceToKnockback;
			_temporaryVelocity = VelocityKnockbackOnImpact * impactDirection;
		}

		if (!IsAlive ())
		{
			onDeath (damageOrigin);
		}
		else
		{
			if (allowImpactReaction)
			{
				playImpactReactAnimation (impactDirection);
			}
			if (IsDamaged (MechBodyPartType.LeftLeg))
			{
				_characterModel.SetLegsBool("IsOneLeggedRight", true);
				setMoveSpeedMultiplier (0.5f);
			}
			else if (IsDamaged (MechBodyPartType.RightLeg))
			{
				_characterModel.SetLegsBool("IsOneLeggedLeft", true);
				setMoveSpeedMultiplier(0.5f);
			}
		}
	}

	protected override void onDeath (Character killer)
	{
		if (_characterModel.SwordHitArea != null)
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
		}

		stopSlowMoAiming ();
		SetJetpackEngaged (false);

		dropWeapon (WeaponType.Sword);
		dropWeapon (WeaponType.Bow);

		_characterModel.UpperAnimator.enabled = false;
		_characterModel.LegsAnimator.enabled = false;
		_characterModel.FloorCollider.gameObject.SetActive (false);
		_characterModel.MakeAllCollidersNonTriggers ();

		if (_nockedArrow != null)
		{
			_nockedArrow.DestroyProjectile ();
			_nockedArrow = null;
		}

		if (IsPlayer && CameraHolderTransform != null)
		{
			CameraHolderAnimator.Play ("DeathCamera", 0, 0f);
			CameraHolderTransform.SetParent (Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
			CameraHolderTransform.eulerAngles = new Vector3 (0f, CameraHolderTransform.eulerAngles.y, 0f);
			Rotator rotator = CameraHolderTransform.gameObject.AddComponent<Rotator> ();
			rotator.SetRotationSpeed (new Vector3 (0f, 20f, 0f));
		}

		transform.SetParent (Singleton<LevelSpecificWorldRoot>.Instance.transform, true);

		base.onDeath (killer);
	}

	private void dropWeapon(WeaponType weaponType)
	{
		if (_equippedWeapons.Contains (weaponType))
		{
			_equippedWeapons.Remove (weaponType);
		}
		Transform weaponTransform = weaponType == WeaponType.Sword ? _characterModel.SwordTransform : _characterModel.BowTransform;
		WeaponModel weaponModel = weaponTransform != null ? weaponTransform.GetComponent<WeaponModel> () : null;
		if (weaponModel != null)
		{
			weaponModel.DropWeapon ();
		}
		if (_currentWeapon == weaponType)
		{
			SetEquippedWeaponType (WeaponType.None);
		}
	}

	private void playImpactReactAnimation(Vector3 impactDirection)
	{
		if (Time.time < _hitReactionsDisabledUntil)
		{
			return;
		}

		if (HasFallenDown ())
		{
			if (!_isGettingUpFromKick)
			{
				_characterModel.PlayUpper ("Fallen_HitReaction");
				_characterModel.PlayLegs ("Fallen_HitReaction");
			}
		}
		else
		{
			float impactYRotation = WorldQueries.GetRotationYFromDirection (impactDirection);
			float modelYRotation = WorldQueries.GetRotationYFromDirection (_characterModel.TorsoTransform.forward);
			float diffRotation = 10000f;
			string animation = string.Empty;
			float temp = Mathf.Abs (Mathf.DeltaAngle (modelYRotation, impactYRotation));
			if (temp < diffRotation)
			{
				diffRotation = temp;
				animation = "HitReactionForwards";
			}
			temp = Mathf.Abs (Mathf.DeltaAngle (modelYRotation + 180f, impactYRotation));
			if (temp < diffRotation)
			{
				diffRotation = temp;
				animation = "HitReactionBackwards";
			}
			temp = Mathf.Abs (Mathf.DeltaAngle (modelYRotation + 90f, impactYRotation));
			if (temp < diffRotation)
			{
				diffRotation = temp;
				animation = "HitReactionRight";
			}
			temp = Mathf.Abs (Mathf.DeltaAngle (modelYRotation - 90f, impactYRotation));
			if (temp < diffRotation)
			{
				diffRotation = temp;
				animation = "HitReactionLeft";
			}

			_characterModel.PlayUpper (animation);
		}	
	}

	public void OnStruckOpponent(FirstPersonMover opponent, int attackID)
	{
		if (_lastAttackIDThatLanded != attackID)
		{
			_lastAttackIDThatLanded = attackID;
			if (opponent.IsAlive())
			{
				
			}
		}
	}

	private void beginBounceSword()
	{
		_characterModel.SetUpperBool("BounceSword", true);
		Invoke ("resetSwordBounce", 0.1f);
		_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
	}

	private void resetSwordBounce()
	{
		_characterModel.SetUpperBool("BounceSword", false);
		_characterModel.SetUpperBool("BounceSwordUnbalanced", false);
	}

	public void OnSwordHitSword(FirstPersonMover opponent)
	{
		if (_characterModel.SwordHitArea.IsCuttingEnabled())
		{
			if (!opponent._upgradeCollection.HasUpgrade (UpgradeType.BlockSwords) || opponent._isUnbalanced)
			{
				return;
			}

			UnbalanceOpponentUpgrade selfUnbalanceUpgrade = _upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade> (UpgradeType.UnbalanceOpponent);

			if (selfUnbalanceUpgrade != null && selfUnbalanceUpgrade.ContinueStrike)
			{
				return;
			}
				
			Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.SwordBlocks, _characterModel.SwordTransform, 0f, false);
			Vector3 vectorDirection = transform.position - opponent.transform.position;
			float vectorRotationY = WorldQueries.GetRotationYFromDirection (vectorDirection);
			float rotationDiff = Mathf.DeltaAngle (opponent.transform.eulerAngles.y, vectorRotationY);

			UnbalanceOpponentUpgrade opponentUnbalancingUpgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade> (UpgradeType.UnbalanceOpponent);
			if (!opponent.IsSwingingSword() && opponentUnbalancingUpgrade != null &&
				(opponentUnbalancingUpgrade.BlockReaction == BlockReaction.KnockAside || opponentUnbalancingUpgrade.BlockReaction == BlockReaction.KnockAsideHard))
			{
				_characterModel.SetUpperBool ("BounceSwordUnbalanced", true);
				_characterModel.SetUpperBool ("BounceRight", rotationDiff < 0);

				setUnbalanced (opponentUnbalancingUpgrade.RecoveryMultiplier);
			}
			else
			{
				_characterModel.SetUpperBool ("BounceSword", true);
			}
			Invoke ("resetSwordBounce", 0.1f);
			_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
		}
		else
		{
			if (!_upgradeCollection.HasUpgrade (UpgradeType.BlockSwords) || _isUnbalanced)
			{
				return;
			}

			UnbalanceOpponentUpgrade enemyUnbalancingUpgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade> (UpgradeType.UnbalanceOpponent);
			AnimatorStateInfo enemyStateInfo = opponent.GetCurrentAnimatorStateInfo ();

			if (enemyUnbalancingUpgrade != null && enemyUnbalancingUpgrade.StrikeReaction != StrikeReaction.JustWithstand)
			{
				setUnbalanced (enemyUnbalancingUpgrade.RecoveryMultiplier);

				if (enemyStateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeRight"))
				{
					_characterModel.PlayUpper ("KnockAwaySwordRight");
				}
				else if (enemyStateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeLeft"))
				{
					_characterModel.PlayUpper ("KnockAwaySwordLeft");
				}
				else
				{
					Vector3 vectorDirection = opponent.transform.position - transform.position;
					float vectorRotationY = WorldQueries.GetRotationYFromDirection (vectorDirection);
					float rotationDiff = Mathf.DeltaAngle (transform.eulerAngles.y, vectorRotationY);

					if (rotationDiff < 0f)
					{
						_characterModel.PlayUpper ("KnockAwaySwordLeft");
					}
					else
					{
						_characterModel.PlayUpper ("KnockAwaySwordRight");
					}
				}
			}
			else
			{
				if (enemyStateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeRight"))
				{
					_characterModel.PlayUpper ("BlockRight");
				}
				else if (enemyStateInfo.fullPathHash == Animator.StringToHash ("Base Layer.StrikeLeft"))
				{
					_characterModel.PlayUpper ("BlockLeft");
				}
				else
				{
					Vector3 vectorDirection = opponent.transform.position - transform.position;
					float vectorRotationY = WorldQueries.GetRotationYFromDirection (vectorDirection);
					float rotationDiff = Mathf.DeltaAngle (transform.eulerAngles.y, vectorRotationY);

					if (rotationDiff < 0f)
					{
						_characterModel.PlayUpper ("BlockUpLeft");
					}
					else
					{
						_characterModel.PlayUpper ("BlockUpRight");
					}
				}
			}
		}
	}

	private void setUnbalanced(float recoveryMultiplier)
	{
		_isUnbalanced = true;
		recoveryMultiplier *= _upgradeCollection.GetUpgradedFloat (UpgradeType.GoodForm, 1f);
		_characterModel.SetUpperFloat ("UnbalancedRecoverSpeed", recoveryMultiplier);
		Invoke ("restoreUnbalancedRecoverSpeed", 0.8f);
	}

	private void restoreUnbalancedRecoverSpeed()
	{
		_characterModel.SetUpperFloat ("UnbalancedRecoverSpeed", 1f);
	}

	public bool IsSwingingSword()
	{
		return _characterModel.SwordHitArea.IsCuttingEnabled ();
	}

	public void PlayGrabbedForUpgradeAnimation()
	{
		_characterModel.SetUpperBool ("IsGrabbedForUpgrade", true);
		_characterModel.SetLegsBool ("IsGrabbedForUpgrade", true);
		_characterModel.PlayUpper ("GrabbedForUpgrade");
		_characterModel.PlayLegs ("GrabbedForUpgrade");
	}

	public void StopGrabbedForUpgradeAnimation()
	{
		_characterModel.SetUpperBool ("IsGrabbedForUpgrade", false);
		_characterModel.SetLegsBool ("IsGrabbedForUpgrade", false);
	}

	public void PlayGrabbedForUpgradeCameraAnimation()
	{
		CameraHolderAnimator.Play ("GrabbedForUpgrade", 0, 0f);
	}

	public void RestoreCameraAnimation()
	{
		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.Play ("Sword", 0, 0f);
		}
	}

	public void PlayBlockProjectileAnimation(Transform projectile)
	{
		if (_characterModel.SwordHitArea.IsCuttingEnabled ())
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
		}

		if (_isJetpackEngaged && _isKicking)
		{
			_characterModel.PlayUpper ("KickJetpackSideLeftBlockArrows");
		}
		else
		{
			_characterModel.PlayUpper(new List<string>() { "BlockUpLeft", "BlockUpRight", "BlockLeft", "BlockRight" }[UnityEngine.Random.Range(0, 4)]);
		}
			
		Singleton<AudioManager>.Instance.PlayClipAtTransform (Singleton<AudioLibrary>.Instance.ArrowHitSword, _characterModel.SwordTransform, 0f, false);
	}

	public AnimatorStateInfo GetCurrentAnimatorStateInfo()
	{
		return _characterModel.UpperAnimator.GetCurrentAnimatorStateInfo (0);
	}


	public bool HasLegDamage()
	{
		return IsDamaged (MechBodyPartType.RightLeg) || IsDamaged (MechBodyPartType.LeftLeg);
	}

	public bool IsDamaged(MechBodyPartType partType)
	{
		return _damagedBodyParts.ContainsKey (partType);
	}

	private void setMoveSpeedMultiplier(float value)
	{
		_moveSpeedMultiplier = value;
	}

	public bool HasFallenDown()
	{
		return _isOnFloorFromKick || _isFalling;
	}

	public WeaponType GetEquippedWeaponType()
	{
		return _currentWeapon;
	}

	public void SetEquippedWeaponType(WeaponType weaponType)
	{
		if (_equippedWeapons == null)
		{
			_currentWeaponToInitialize = weaponType;
			return;
		}
		else if (_currentWeapon == weaponType || (!_equippedWeapons.Contains (weaponType) && weaponType != WeaponType.None))
		{
			return;
		}

		if (_currentWeapon == WeaponType.Sword)
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled (false);
		}

		_currentWeapon = weaponType;
		if (_characterModel.SwordTransform != null)
		{
			_characterModel.SwordTransform.gameObject.SetActive (false);
		}
		if (_characterModel.BowTransform != null)
		{
			_characterModel.BowTransform.gameObject.SetActive (false);
		}

		_characterModel.SetUpperBool ("HasBow", weaponType == WeaponType.Bow);

		stopSlowMoAiming ();
		unEquipNockedArrow ();

		if (weaponType == WeaponType.Sword)
		{
			_characterModel.SwordTransform.gameObject.SetActive (true);
		}
		else if (weaponType == WeaponType.Bow)
		{
			_characterModel.BowTransform.gameObject.SetActive (true);
		}

		if (IsPlayer)
		{
			Singleton<GlobalEventManager>.Instance.Dispatch (GlobalEvents.PlayerWeaponChanged);
		}
	}

	private void unEquipNockedArrow()
	{
		_characterModel.ArrowHolder.gameObject.SetActive (false);
		if (_nockedArrow != null)
		{
			_nockedArrow.DestroyProjectile ();
			_nockedArrow = null;
		}
		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.SetBool ("HasNockedArrow", false);
		}
		_characterModel.SetUpperBool ("HasNockedArrow", false);
	}

	public Vector3 GetCenterOfChestPosition()
	{
		return _characterModel.GetCenterOfChestPosition ();
	}

	public void SetCameraEnabled(bool isEnabled)
	{
		CameraHolderTransform.gameObject.SetActive (isEnabled);
	}

	public void PlayCloneActivationAnimation()
	{
		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.Play ("ActivateClone", 0, 0f);
		}
		Singleton<AudioManager>.Instance.PlayClipGlobal (Singleton<AudioLibrary>.Instance.ActivateClone, 0f);
	}

	public void ReparentCamera(Transform newCameraParent, float moveTime, Action completeCallback = null)
	{
		PlayerCamera.transform.SetParent (newCameraParent, true);

		MoveLocalToZero moveLocalToZero = PlayerCamera.gameObject.AddComponent<MoveLocalToZero> ();
		moveLocalToZero.StartMoving (moveTime, completeCallback);

		PlayerCamera.GetComponent<CameraShaker>().enabled = false;
	}

	public void MovePlayerCameraBack(float moveTime)
	{
		PlayerCamera.transform.SetParent (_playerCameraParent, true);

		MoveLocalToZero moveLocalToZero = PlayerCamera.gameObject.AddComponent<MoveLocalToZero> ();
		moveLocalToZero.StartMoving (moveTime, () =>
		{
			PlayerCamera.GetComponent<CameraShaker>().enabled = true;
		});
	}

	public void RollbackAsIfKicked()
	{
		_characterModel.PlayLegs ("SpinKickForward");
		_temporaryVelocity = (-transform.forward + new Vector3 (0f, 0.55f, 0f)) * 25f;
		_distanceLeftToKnockBack = 7f;
	}
}
