/*
 * Keeps every created Timer in a linked list and, on each Update, polls them in order and unlinks
 * any whose Update returns true. When the current node is still linked after the poll, the next
 * node is looked up afresh, so timers added by a callback are reached in the same pass. When a
 * callback has unlinked the current node, the next node saved before the poll is used instead.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Core.Manager
{
public class DelayManager
{
    public delegate void Callback();

	public static DelayManager Instance
	{
		get
		{
			return SingletonProvider<DelayManager>.Instance;
		}
	}
	
	private LinkedList<Timer> timerList = new LinkedList<Timer>();
	
	public DelayManager()
	{
    }
	
	public void Reset()
	{
		timerList.Clear();
	}

	public Timer Create(Callback func)
	{
		Timer timer = new Timer(func);
		timerList.AddLast(timer);
		return timer;
	}

    public Timer Create(Callback func, bool autoRelease,bool ignoreTimeScale = false)
    {
        Timer timer = new Timer(func, autoRelease,ignoreTimeScale);
        timerList.AddLast(timer);
        return timer;
    }
	
	public void Destroy(Timer timer)
	{
		timerList.Remove(timer);
	}
	
	public void Update()
	{
        LinkedListNode<Timer> node = timerList.First;
		while(node != null)
		{
            // Taken first: a callback may remove its own timer, which unlinks the node.
            LinkedListNode<Timer> next = node.Next;
			if(node.Value.Update())
			{
				LinkedListNode<Timer> cur = node;
                node = cur.List != null ? cur.Next : next;
				if (cur.List != null) timerList.Remove(cur);
			}
            else
            {
                node = node.List != null ? node.Next : next;
            }
		}
	}
}
}
