/*
 * Manages UI panels built from prefabs in the Resources folder "UI Panels". Each prefab is keyed
 * by the exact type of its MainUIPanel component. Panels are looked up among registered instances,
 * created on demand, registered, and optionally made the main panel. Any change of main panel
 * remembers the panel it replaced and refreshes every active, enabled panel. Closing only hides a
 * panel, while destroying also unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    private List<MainUIPanel> activePanels = new List<MainUIPanel>();

    /// <summary>
    /// Keeps one prefab per concrete panel type; any later prefab of an already-loaded type is
    /// ignored.
    /// </summary>
    private Dictionary<Type, GameObject> prefabDictionary = new Dictionary<Type, GameObject>();


    private MainUIPanel _currentPanel;

    /// <summary>
    /// Holds the panel replaced by the last main-panel change; BackToPreviousPanel restores this
    /// panel.
    /// </summary>
    private MainUIPanel _previousPanel;


    public MainUIPanel CurrentMainPanel
    {
        get => _currentPanel;
        private set
        {
            // Assigning the current panel again does nothing, so the previous panel isn't
            // overwritten and no refresh happens.
            if(_currentPanel != value)
            {
                _previousPanel = _currentPanel;
                _currentPanel = value;
                RefreshAllActivePanels();
            }
        }
    }

    public Action BackButtonPressed;

    private void Awake()
    {
        //set as singleton, and check if singleton is not true / we didn't create the singleton instance with this awake function
        if (!Singleton<UIManager>.CreateSingleton(this, SetDontDestroy))
        {
            // A second manager returns here and loads no prefabs.
            return;
        }

        Initialize();
    }

    private void Initialize()
    {
        List<GameObject> loadedPrefabs = Resources.LoadAll<GameObject>("UI Panels").ToList();

        prefabDictionary = new Dictionary<Type, GameObject>();

        foreach (var prefab in loadedPrefabs)
        {
            var uiScript = prefab.GetComponent<MainUIPanel>();

            if (uiScript == null)
                continue;

            Type type = uiScript.GetType();

            if (!prefabDictionary.ContainsKey(type))
            {
                prefabDictionary.Add(type, prefab);
            }
        }
    }

    public T GetPanel<T>(bool makeMainPanel = false) where T : MainUIPanel
    {
        // Matches the exact runtime type, so a subclass isn't found under its base type. Closed
        // panels stay registered, so hidden ones are found too, and null is returned when none
        // exists.
        var instance = activePanels.Find(x => x.GetType() == typeof(T)) as T;

        if(makeMainPanel && instance != null)
        {
            CurrentMainPanel = instance;
        }

        return instance;
    }

    public T GetOrCreatePanel<T>(bool makeMainPanel = false) where T : MainUIPanel
    {
        T instance = GetPanel<T>(makeMainPanel);

        if(instance != null)
        {
            // A found panel may have been hidden by PanelClosed, so it is reactivated and
            // refreshed before it is returned.
            instance.gameObject.SetActive(true);
            instance.PanelRefresh();
            return instance;
        }

        //if we don't have it in the dictionary of available panels at all then return nothing
        if (!prefabDictionary.ContainsKey(typeof(T)))
        {
            return default(T);
        }

        //spawn the object, if succeeded, start UI
        var newInstance = Instantiate(prefabDictionary[typeof(T)]).GetComponent<MainUIPanel>();

        if (newInstance != null)
        {
            AddNewPanel(newInstance, makeMainPanel);
            if (newInstance is T finalNewInstance)
            {
                return finalNewInstance;
            }
        }
        else
        {
            Debug.LogError("Created UI panel didn't have a MainUIPanel script?!");
        }

        return default(T);
    }

    public void AddNewPanel(MainUIPanel panel, bool makeMainPanel = false)
    {
        Debug.Log("Added new panel of type: " + panel.GetType());

        activePanels.Add(panel);
        panel.PanelCreated();

        if (makeMainPanel)
        {
            CurrentMainPanel = panel;
        }
    }

    public void PanelClosed(MainUIPanel panel)
    {
        //let the panel hide however it wishes, just deinit main stuff
        if (CurrentMainPanel == panel)
        {
            CurrentMainPanel = null;
        }

        panel.gameObject.SetActive(false);
    }

    public void DestroyPanel(MainUIPanel panel)
    {
        PanelWasDestroyed(panel);

        Destroy(panel.gameObject);

        RefreshAllActivePanels();

        Debug.Log("Destroyed panel of type: " + panel.GetType());
    }

    public void BackToPreviousPanel()
    {
        BackButtonPressed?.Invoke();

        if (_previousPanel == null)
        {
            Debug.Log("tried to go back to previous panel but no previous panel set?");
            return;
        }

        // Assigns the field directly, bypassing the setter, so _previousPanel keeps its value.
        _currentPanel = _previousPanel;
        _currentPanel.gameObject.SetActive(true);
        
        RefreshAllActivePanels();
    }

    public void PanelWasDestroyed(MainUIPanel panel)
    {
        // The panel is notified before it leaves activePanels.
        panel.PanelDestroyed();
        activePanels.Remove(panel);

        if(CurrentMainPanel == panel)
        {
            CurrentMainPanel = null;
        }
    }

    private void RefreshAllActivePanels()
    {
        foreach (var panel in activePanels)
        {
            // Closed panels remain registered but are skipped here.
            if (panel.isActiveAndEnabled)
            {
                panel.PanelRefresh();
            }
        }
    }
}
