/*
 * Base for UI panels coordinated through the UIManager singleton. A panel set up through
 * PanelCreated skips Start's self-registration. A root-level panel with AddPanelAutomatically
 * registers itself on Start, and every panel reports its destruction. ClosePanel tells the manager
 * first, then optionally has it destroy the panel, and raises PanelClosed last.
 */
using System;
using UnityEngine;

public abstract class MainUIPanel : MonoBehaviour
{
    public bool DestroyWhenClosed = true;
    public Action PanelClosed;
    public bool AddPanelAutomatically = true;
    protected bool setupDone;
    void Start()
    {
        if (!setupDone)
        {
            if (AddPanelAutomatically && transform.parent == null)
                UIManager.Instance.AddNewPanel(this, true);
        }
    }

    void OnDestroy()
    {
        // Guards against the manager being gone, such as during shutdown or scene teardown.
        if(this != null && UIManager.Instance !=null)
            UIManager.Instance.PanelWasDestroyed(this);
    }
    public virtual void PanelCreated()
    {
        setupDone = true;
    }

    public virtual void PanelRefresh()
    {

    }

    public virtual void ClosePanel()
    {
        ClosePanel(DestroyWhenClosed);
    }
    public virtual void ClosePanel(bool destroyPanel)
    {
        UIManager.Instance.PanelClosed(this);
        if (destroyPanel)
        {
            UIManager.Instance.DestroyPanel(this);
        }
        PanelClosed?.Invoke();
    }

    public virtual void PanelDestroyed()
    {

    }

    public virtual void BackToPreviousPanel()
    {
        UIManager.Instance.BackToPreviousPanel();
        // Closes with DestroyWhenClosed after the manager has switched back.
        ClosePanel();
    }

}
