using System;
using UIWidgets;
using UnityEngine;

/// <summary>
/// Data item of custom tileview.
/// </summary>
[Serializable]
public class CustomTileViewItem : UIWidgets.IObservable
{
    /// <summary>
    /// The project path.
    /// </summary>
    [SerializeField]
    public string ProjectPath;

    /// <summary>
    /// The scene guid.
    /// </summary>
    [SerializeField]
    public string SceneGuid;

    /// <summary>
    /// The scene name.
    /// </summary>
    [SerializeField]
    public string SceneName;

    /// <summary>
    /// The icon.
    /// </summary>
    [SerializeField]
    public Sprite CoverIcon;

    /// <summary>
    /// The page name.
    /// </summary>
    [SerializeField]
    public string PageName;

    /// <summary>
    /// The figure number.
    /// </summary>
    [SerializeField]
    public string FigureNumber;

    /// <summary>
    /// The model name.
    /// </summary>
    [SerializeField]
    public string ModelName;

    /// <summary>
    /// Whether the page has models.
    /// </summary>
    [SerializeField]
    public bool HaveModels;

    /// <summary>
    /// The AutoShowPoint.
    /// </summary>
    [SerializeField]
    public bool AutoShowPoint;

    /// <summary>
    /// The SortingName.
    /// </summary>
    [SerializeField]
    public string SortingName;

    /// <summary>
    /// Whether the item is selected.
    /// </summary>
    [SerializeField]
    public bool IsSelected;

    /// <summary>
    /// Occurs when changed.
    /// </summary>
    public event OnChange OnChange;
} 
