/*
 * Provides a named publish/subscribe bus: each event name maps to one multicast delegate, which
 * DispatchEvent invokes synchronously with any data object. On first access to instance, the
 * manager is found in the scene or instantiated from the Prefabs/EventManager resource. Init
 * creates the dictionary only if it is still null.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
	public class EventManager : MonoBehaviour
	{
		public delegate void eventDelegate(object e);
		/// <summary>
		/// Serializes the read-combine-write steps in add and remove, because delegates are
		/// immutable and each change stores a new one.
		/// </summary>
		private readonly object eventLock = new object();


		private ConcurrentDictionary<string, eventDelegate> eventDictionary;

		private static EventManager eventManager;
		public static EventManager instance
		{
			get
			{
				if (!eventManager)
				{
					eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

					if (!eventManager)
					{
						GameObject eManager = Instantiate(Resources.Load("Prefabs/EventManager")) as GameObject;
						eManager.name = "EventManager";
						EventManager eventM = eManager.GetComponent<EventManager>();
						eventM.Init();
						eventManager = eventM;
					}
					else
					{
						eventManager.Init();
					}
				}
				return eventManager;
			}
		}

		void Awake()
		{
			if (FindObjectsOfType<EventManager>().Length != 1)
			{
				Destroy(gameObject);
				return;
			}
			else
				DontDestroyOnLoad(gameObject);
		}

		void Init()
		{
			if (eventDictionary == null)
			{
				eventDictionary = new ConcurrentDictionary<string, eventDelegate>();
			}
		}

		public void AddEventListener(string eventName, eventDelegate listener)
		{
			lock (eventLock)
			{
				eventDelegate thisEvent = null;
				if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
				{
					thisEvent += listener;
					instance.eventDictionary[eventName] = thisEvent;
				}
				else
				{
					thisEvent = listener;
					instance.eventDictionary.TryAdd(eventName, thisEvent);
				}
			}
		}

		public void RemoveEventListener(string eventName, eventDelegate listener)
		{
			// Skips removal when no manager is cached, so unsubscribing does not create one
			// through instance.
			if (eventManager == null)
				return;

			eventDelegate findEvent = null;
			lock (eventLock)
			{
				if (instance.eventDictionary.TryGetValue(eventName, out findEvent))
				{
					findEvent -= listener;
					// Removing the last listener yields null, and the name is then dropped from
					// the dictionary.
					if (findEvent == null)
					{
						eventDelegate tempDelegate = null;
						instance.eventDictionary.TryRemove(eventName, out tempDelegate);
					}
					else
						instance.eventDictionary[eventName] = findEvent;
				}
			}
		}

		public void DispatchEvent(string eventName, object data = null)
		{
			eventDelegate thisEvent = null;

			if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
			{
				// Runs outside the lock on the delegate read at that moment. An exception in one
				// listener stops the listeners after it and reaches the caller.
				thisEvent.Invoke(data);
			}
		}
	}
}
