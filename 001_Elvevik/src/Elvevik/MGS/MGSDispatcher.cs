/*
 * Moves callbacks from network threads onto the player loop. Post can be called from any thread
 * and only enqueues under a lock; Update on one persistent GameObject dequeues and runs them each
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Runs the answers of MGS requests on the player loop: the network threads queue them and
    /// Update drains the queue each frame.
    /// </summary>
    public class MGSDispatcher : MonoBehaviour
    {
        private static readonly Queue<Action> ms_queue = new Queue<Action>();
        private static MGSDispatcher ms_instance;

        internal static void Ensure()
        {
            if (ms_instance == null)
            {
                GameObject go = new GameObject("MGSDispatcher");
                // Kept across scene loads so queued answers are not lost when scenes change.
                DontDestroyOnLoad(go);
                ms_instance = go.AddComponent<MGSDispatcher>();
            }
        }

        internal static void Post(Action action)
        {
            lock (ms_queue)
            {
                ms_queue.Enqueue(action);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                // Only the dequeue is locked; the action runs outside the lock, so it may Post
                // again without deadlocking, and anything it posts runs in the same frame.
                lock (ms_queue)
                {
                    if (ms_queue.Count == 0)
                    {
                        return;
                    }
                    action = ms_queue.Dequeue();
                }
                action();
            }
        }

        private void OnDestroy()
        {
            // A destroyed dispatcher lets the next Ensure create a new one, while the static queue
            // keeps whatever was pending.
            if (ms_instance == this)
            {
                ms_instance = null;
            }
        }
    }
}
