/*
 * Animates a clock face as a sweep for countdowns or count-ups, or as a fixed percentage. The face
 * rotates around z and swaps between two positions, mirrored in z by Start, once the sweep passes
 * half-way. StartCountDown and StartCountUp restart the matching coroutine, which steps every
 * fixedDeltaTime measured in real time, then resets the rotation and raises OnCountdownOver unless
 * canceled. CancelCountdown sets canceled, which the coroutine sees at its next loop check.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimeClock : MonoBehaviour
{	
	public Action OnCountdownOver;
	public Action OnCountdownCancel;

	public Transform clockFace;
	Vector3 pos_0_180;
	Vector3 pos_180_360;
	
	private float time;
	
	private bool canceled;
	
	public bool pause;
	public bool running;
	
	bool currentAllowToCancelByEscape;

	/// <summary>
	/// Must run before Init or ShowPercentage, which read these positions.
	/// </summary>
	void Start()
	{
		pos_0_180 = clockFace.localPosition;
		pos_180_360 = pos_0_180;
		pos_180_360.z = -pos_180_360.z;
	}

	public void StartCountDown(float _time, bool allowToCancelByEscape = false)
	{
		currentAllowToCancelByEscape = allowToCancelByEscape;
		
		running = true;
		canceled = false;
		pause = false;
		
		time = _time;
		
		StopCoroutine("CountDownCor");
		StartCoroutine("CountDownCor");
	}
	
	public void StartCountUp(float _time)
	{
		running = true;
		canceled = false;
		pause = false;
		
		time = _time;
		
		StopCoroutine("CountUpCor");
		StartCoroutine("CountUpCor");
	}
	
	/// <summary>
	/// Listener fires before running is cleared; the coroutine stops at its next loop check.
	/// </summary>
	public void CancelCountdown()
	{
		canceled = true;
		
		if(OnCountdownCancel != null)
			OnCountdownCancel();
		
		running = false;
	}
	
	public void Init()
	{
		clockFace.localRotation = Quaternion.identity;
		clockFace.localPosition = pos_0_180;
		canceled = false;
		pause = false;
		running = false;
	}

	public void ShowPercentage(int percentage_0_100)
	{
		ShowPercentage(percentage_0_100 * 0.01f);
	}
	
	/// <summary>
	/// For example 0.25 gives z = -270, below -180, so the second position is used; 0.75 gives -90
	/// and the first. Values below 0 go under -360 and reset to 0.
	/// </summary>
	public void ShowPercentage(float percentage_0_1)
	{
		Vector3 targetEuler = Vector3.zero;
		targetEuler.z = -360f + percentage_0_1*360f;
		
		if(targetEuler.z < -180f)
			clockFace.localPosition = pos_180_360;
		else
			clockFace.localPosition = pos_0_180;
		
		if(targetEuler.z < -360f)
			targetEuler.z = 0f;
		
		clockFace.localRotation = Quaternion.Euler(targetEuler);
	}
	
	IEnumerator CountDownCor ()
	{
		float updateTime = Time.fixedDeltaTime;
		float timeStepCounter = time/updateTime;
		// With time 3 s and fixedDeltaTime 0.02 s, that is 150 steps of 2.4 degrees each.
		float angleStep = 360f/timeStepCounter;
		float timeCounter = 0f;
		Vector3 targetEuler = Vector3.zero;
		
		bool translateClockFace = true;
		
		canceled = false;
		pause = false;
		
		clockFace.localPosition = pos_0_180;
		
		do
		{
			timeCounter += updateTime;
			
			targetEuler.z -= angleStep;
			
			if(translateClockFace && targetEuler.z < -180f)
			{
				translateClockFace = false;
				clockFace.localPosition = pos_180_360;
			}
			
			if(targetEuler.z < -360f)
				targetEuler.z = 0f;
			
			clockFace.localRotation = Quaternion.Euler(targetEuler);
			
			yield return WaitForRealSeconds(updateTime);
			// Pausing only holds the loop; canceling while paused releases it.
			while(pause && !canceled)
				yield return WaitForRealSeconds(updateTime);
		}
		while(timeCounter < time && !canceled);
		
		targetEuler.z = 0f;
		clockFace.localRotation = Quaternion.Euler(targetEuler);
		
		// OnCountdownOver does not fire on cancel; an ended countdown stops running with or
		// without a listener.
		if(!canceled)
		{
			running = false;
			
			if(OnCountdownOver != null)
				OnCountdownOver();
		}
	}
	
	IEnumerator CountUpCor ()
	{
		float updateTime = Time.fixedDeltaTime;
		float timeStepCounter = time/updateTime;
		float angleStep = 360f/timeStepCounter;
		float timeCounter = 0f;
		Vector3 targetEuler = Vector3.zero;
		
		clockFace.localPosition = pos_180_360;
		
		bool translateClockFace = true;
		
		do
		{
			timeCounter += updateTime;
			
			targetEuler.z += angleStep;
			
			if(translateClockFace && targetEuler.z > 180f)
			{
				translateClockFace = false;
				clockFace.localPosition = pos_0_180;
			}
			
			if(targetEuler.z > 360f)
				targetEuler.z = 0f;
			
			clockFace.localRotation = Quaternion.Euler(targetEuler);
			
			yield return WaitForRealSeconds(updateTime);
			// Count-up holds while the game's timeScale is zero instead of using the pause flag.
			while(Time.timeScale == 0f)
				yield return WaitForRealSeconds(updateTime);
		}
		while(timeCounter < time && !canceled);
		
		targetEuler.z = 0f;
		clockFace.localRotation = Quaternion.Euler(targetEuler);
		
		if(!canceled)
		{
			running = false;
			
			if(OnCountdownOver != null)
				OnCountdownOver();
		}
	}

	/// <summary>
	/// Yielding the returned Coroutine makes the caller wait for the nested one, independent of
	/// timeScale.
	/// </summary>
	public Coroutine WaitForRealSeconds(float seconds)
	{
		return StartCoroutine(WaitForRealSecondsIEnumerator(seconds));
	}

	static IEnumerator WaitForRealSecondsIEnumerator(float seconds)
	{
		float endRealTime = Time.realtimeSinceStartup + seconds;
		
		// Checks once per frame, so waits end on the first frame after the deadline.
		while(endRealTime > Time.realtimeSinceStartup) 
		{
			yield return 1;
		}
	}
}
