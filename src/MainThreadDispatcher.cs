using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines handed over from worker threads on the main thread.
/// </summary>
public class MainThreadDispatcher : MonoBehaviour
{
	private static readonly Queue<IEnumerator> _queue = new Queue<IEnumerator>();

	public static void ExecuteCoroutineOnMainThread(IEnumerator coroutine)
	{
		lock (_queue)
			_queue.Enqueue(coroutine);
	}

	void Update()
	{
		lock (_queue)
			while (_queue.Count > 0)
				StartCoroutine(_queue.Dequeue());
	}
}
