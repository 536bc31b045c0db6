/*
 * Gives MonoBehaviours a string-keyed event system plus a few scene and NGUI helpers. Each
 * instance keeps its own table that maps an event name to a list of listeners. DispatchEvent marks
 * itself as the sender and calls OnEvent on each listener in turn, and subclasses override OnEvent
 * to react. While a dispatch is running, add and remove requests are queued. They are applied when
 * the outermost dispatch ends, adds before removes, so no listener list is changed while it is
 * being looped over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DTMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Maps an event name to a List&lt;DTMonoBehaviour&gt;. The same listener can appear more than
    /// once, and it then gets the event once per entry.
    /// </summary>
    private Hashtable m_EventListeners = new Hashtable();

    private List<DTPendingEventListener> m_PendingAddEventListeners = new List<DTPendingEventListener>();
    private List<DTPendingEventListener> m_PendingRemoveEventListeners = new List<DTPendingEventListener>();
    /// <summary>
    /// True while this instance is inside DispatchEvent. Nested dispatches save this value and
    /// restore it.
    /// </summary>
    private bool m_bDispatchingEvent = false;

    public void AddEventListener(string szEvent, DTMonoBehaviour listener)
    {
        // If events are being dispatched, adding the listener is delayed until
        // it's over, to prevent endless loops
        if (m_bDispatchingEvent)
        {
            DTPendingEventListener pendingListener = new DTPendingEventListener();
            pendingListener.m_szEvent = szEvent;
            pendingListener.m_Listener = listener;
            m_PendingAddEventListeners.Add(pendingListener);
        }
        else
        {
            List<DTMonoBehaviour> listeners;
            // The first listener for a name creates the list, and later ones are appended with no
            // duplicate check.
            if (m_EventListeners.ContainsKey(szEvent))
            {
                listeners = m_EventListeners[szEvent] as List<DTMonoBehaviour>;
                listeners.Add(listener);
            }
            else
            {
                listeners = new List<DTMonoBehaviour>();
                listeners.Add(listener);
                m_EventListeners.Add(szEvent, listeners);
            }
        }
    }

    public void RemoveEventListener(string szEvent, DTMonoBehaviour listener)
    {
        // If events are being dispatched, removing the listener is delayed until
        // it's over, to prevent endless loops
        if (m_bDispatchingEvent)
        {
            DTPendingEventListener pendingListener = new DTPendingEventListener();
            pendingListener.m_szEvent = szEvent;
            pendingListener.m_Listener = listener;
            m_PendingRemoveEventListeners.Add(pendingListener);
        }
        else
        {
            if (m_EventListeners.ContainsKey(szEvent))
            {
                List<DTMonoBehaviour> listeners = m_EventListeners[szEvent] as List<DTMonoBehaviour>;
                if (listeners != null)
                {
                    // Stepping i back after RemoveAt re-checks the element that slid into this
                    // slot, so every copy of a listener registered several times is removed.
                    for (int i = 0; i < listeners.Count; i++)
                    {
                        DTMonoBehaviour theListener = listeners[i];
                        if (theListener == listener)
                        {
                            listeners.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
    }

    public void DispatchEvent(string szEvent)
    {
        DTEvent evt = new DTEvent();
        evt.Init(szEvent);
        this.DispatchEvent(evt);
    }

    public void DispatchEvent(DTEvent evt)
    {
        evt.SetSender(this);
        // Saving the previous flag lets a listener dispatch again on this object, and only the
        // outermost call restores it to false.
        bool bWasDispatching = m_bDispatchingEvent;
        m_bDispatchingEvent = true;

        // The Hashtable indexer returns null for an unknown name, so dispatching an event that
        // nobody listens to does nothing.
        List<DTMonoBehaviour> listeners = m_EventListeners[evt.GetName()] as List<DTMonoBehaviour>;
        if (listeners != null)
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                DTMonoBehaviour listener = listeners[i];
                // Any add or remove made from OnEvent goes into the pending queues, so the list
                // keeps the same Count for the whole loop.
                listener.OnEvent(evt);
            }
        }

        // A dispatch from inside a listener leaves the pending work to the outer one. The outermost
        // clears the flag before applying it so those calls take effect now instead of queueing
        // again.
        m_bDispatchingEvent = bWasDispatching;
        if (m_bDispatchingEvent)
            return;

        // The flag is false here, so these calls change the table directly. Adds run before
        // removes, so a listener both added and removed during one dispatch ends up removed.
        for (int i = 0; i < m_PendingAddEventListeners.Count; i++)
        {
            DTPendingEventListener pendingListener = m_PendingAddEventListeners[i];
            AddEventListener(pendingListener.m_szEvent, pendingListener.m_Listener);
        }
        m_PendingAddEventListeners.Clear();

        for (int i = 0; i < m_PendingRemoveEventListeners.Count; i++)
        {
            DTPendingEventListener pendingListener = m_PendingRemoveEventListeners[i];
            RemoveEventListener(pendingListener.m_szEvent, pendingListener.m_Listener);
        }
        m_PendingRemoveEventListeners.Clear();
    }

    public virtual void OnEvent(DTEvent evt)
    {

    }
 
 
    // ----------------- GENERIC METHODS ---------
 
    private void SetActive(GameObject obj, bool bActive)
    {
        if (bActive != obj.activeSelf)
        {
            obj.SetActive(bActive);
        }
    }
 
    private void TryDestroyMaterial(Transform transform)
    {
        // Destroys the renderer's material only when its name contains "(Instance)", the suffix
        // Unity gives to material copies.
        if (transform.renderer.material.name.IndexOf("(Instance)") != -1)
        {
            Destroy(transform.renderer.material);
        }
    }
 
    private void TryDestroyMaterialRecursively(Transform transform)
    {
        // Nodes without a renderer are skipped, but their children are still visited depth-first,
        // so the whole hierarchy is covered.
        if (transform.renderer)
        {
            TryDestroyMaterial(transform);
        }
        foreach (Transform child in transform)
        {
            TryDestroyMaterialRecursively(child);
        }
    }
 
    public int GetUIPopupListSelectedIndex(UIPopupList list)
    {
		// Linear search that compares each item string with the current value. It returns the
		// first matching index, or -1 when the value is not among the items.
		for (int iPos = 0; iPos < list.items.Count; iPos++) 
		{
			if (list.items[iPos] == list.value) 
			{
				return iPos;
			}
		}
 
        return -1;
    }
 
    public void ClearGrid(UIGrid grid, bool bDestroy)
    {
        // In destroy mode each child goes through NGUITools.Destroy. Otherwise the child is
        // unparented and deactivated but kept alive.
        List<Transform> children = grid.GetChildList();
        for (int i = 0; i < children.Count; i++)
        {
            Transform trans = children[i];
            if (bDestroy)
            {
                NGUITools.Destroy(trans.gameObject);
            }
            else
            {
                trans.parent = null;
                trans.gameObject.SetActive(false);
            }             
        }
        children.Clear();
    }

    public Vector3 GetOverlayPosition(Transform trans, Vector3 worldPos, Camera worldCam)
    {
        Camera overlayCam = NGUITools.FindCameraForLayer(trans.gameObject.layer);

        // World to viewport in worldCam, then viewport to world in the overlay camera. The
        // viewport z (distance from worldCam) is reused as the depth in front of the overlay
        // camera.
        worldPos = worldCam.WorldToViewportPoint(worldPos);
        worldPos = overlayCam.ViewportToWorldPoint(worldPos);

        Transform parent = trans.parent;

        // Returns the point in the parent's local space, or the overlay world point unchanged when
        // there is no parent.
        return (parent != null) ? parent.InverseTransformPoint(worldPos) : worldPos;
    }
}

/// <summary>
/// Holds one queued add or remove request until the outermost dispatch finishes.
/// </summary>
class DTPendingEventListener
{
    public string m_szEvent;
    public DTMonoBehaviour m_Listener;
}
