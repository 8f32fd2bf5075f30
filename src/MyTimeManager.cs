/*
 * Keeps two time scales: the one gameplay asks for, set through SetDesireGameTimeScale or the
 * slow-motion and normal helpers, and the one applied to Unity. While paused, the applied scale
 * stays at 0 and requests are only stored, so UnsetPause restores the latest one.
 */
using UnityEngine;

public class MyTimeManager : MonoBehaviour
{
	
	[HideInInspector] // PAUSE
	public bool _isPaused;

	// TIMESCALE CONFIG
	public float _normalTimeScale = 1f;
	public float _slowmotionTimeScale = 0.08f;

	// TIMESCALE VARS
	[HideInInspector]
	public float _desireGameTimeScale = 1f;
	[HideInInspector]
	public float _finalTimeScale = 1f;

	public void SetDesireGameTimeScale(float _newTimeScale)
	{
		_desireGameTimeScale = _newTimeScale;
		if(!_isPaused)
		SetFinalTimeScale(_desireGameTimeScale);
	}



	// DIRECT GAME TIME SCALE SETTER
	public void SetFinalTimeScale(float _newTimeScale)
	{
		// With slow motion at 0.08 the physics step becomes 0.0016 seconds, and a pause sets it to
		// 0.
		_finalTimeScale = _newTimeScale;
		Time.timeScale = _finalTimeScale;

		// 50 fps
		Time.fixedDeltaTime = Time.timeScale * 0.02f;
	}

	public void SetPause()
	{
		_isPaused = true;
		SetFinalTimeScale(0f);
	}

	public void UnsetPause()
	{
		_isPaused = false;
		SetFinalTimeScale(_desireGameTimeScale);
	}

	// SPECIFIF GAME TIME SCALE SETTER

	public void StartSlowmotion()
	{
		SetDesireGameTimeScale(_slowmotionTimeScale);
	}

	public void StartNormalTime()
	{		
		SetDesireGameTimeScale(_normalTimeScale);
	}
}
