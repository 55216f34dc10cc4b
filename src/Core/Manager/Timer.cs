/*
 * One-shot delayed callback polled by DelayManager. A time of float.MaxValue means not armed;
 * Start arms it at the current scaled or real time plus the delay. Update runs the callback once
 * when that time is reached, clears it and returns autoRelease so the manager can unlink the
 * timer. Destory runs the callback at once and forces release on the next poll, unless the timed
 * call has already run.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Manager
{
public class Timer
{
	public bool IsDestory = false;
	public Timer(DelayManager.Callback _func)
	{
		func = _func;
		autoRelease = false;
	}
	
	public Timer(DelayManager.Callback _func, bool autoR, bool ignoreTimeScale = false)
	{
		func = _func;
		autoRelease = autoR;
		this.ignoreTimeScale = ignoreTimeScale;
	}
	
	public void Start(float _time)
	{
        float curTime = ignoreTimeScale ? RealTime.time : Time.time;
        time = curTime + _time;
	}
	
	public void Stop()
	{
		time = float.MaxValue;
	}
	
	public void Destory()
	{
        if (IsDestory)
        {
            return;
        }
      
		autoRelease = true;
		if(func != null)
		{
			func();
			func = null;
		}
	}
	
	public bool Update()
	{
        // A timer that Destory has already run is released when it auto-releases.
        if (func == null)
            return autoRelease;
        float curTime = ignoreTimeScale ? RealTime.time : Time.time;

        if (curTime >= time)
        {
            time = float.MaxValue;
            if (func != null)
            {
                IsDestory = true;
                func();
                func = null;
                return autoRelease;
            }
        }
		return false;
	}
	
	private float time = float.MaxValue;
	private DelayManager.Callback	func;
    private bool					autoRelease;
    private bool ignoreTimeScale = false;
}
}
