/*
 * While in announce mode, plays a return-to-elevator clip first after
 * StartBetweenElevatorReturnAudio and then every WaitBetweenElevatorReturnAudio. After every
 * NumAnnouncementsToStartNagging of them it schedules a longer sequence.
 */
using UnityEngine;

public class ReturnToElevatorManager : Singleton<ReturnToElevatorManager>
{
	public float StartBetweenElevatorReturnAudio;
	public float WaitBetweenElevatorReturnAudio;
	public int NumAnnouncementsToStartNagging;

	float _timeToPlayReturnAudio;
	int _elevatorAnnouncementsMade;

	bool _isInAnnounceMode;
	
	public override void Awake()
	{
		base.Awake();

	}

	public void StartReturnSpeechTimer()
	{
		_timeToPlayReturnAudio = Time.time + StartBetweenElevatorReturnAudio;
		_elevatorAnnouncementsMade = 0;

		_isInAnnounceMode = true;
	}

	public void StopReturnSpeech()
	{
		_isInAnnounceMode = false;
	}

	void Update()
	{
		if (!_isInAnnounceMode)
		{
			return;
		}
		if (Time.time > _timeToPlayReturnAudio)
		{
			// The clip is skipped while anyone is speaking, but the timer and the count still
			// advance.
			if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
			{
				Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("HelpReturnToElevator", 0);
			}
			_timeToPlayReturnAudio = Time.time + WaitBetweenElevatorReturnAudio;
			_elevatorAnnouncementsMade++;

			if (_elevatorAnnouncementsMade >= NumAnnouncementsToStartNagging)
			{
                // The lift target is checked when the scheduled delegate runs, so the sequence
                // plays only if the lift is still set to the arena.
                Singleton<DelegateScheduler>.Instance.Schedule(() =>
                {
                    if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.Arena)
                    {
                        Singleton<SpeechAudioManager>.Instance.PlaySequence("ReturnToElevator", true, 0);
                    }

                }, 3);

				_elevatorAnnouncementsMade = 0;
			}
		}
	}
}
