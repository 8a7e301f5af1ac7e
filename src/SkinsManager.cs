/*
 * Holds the skin assets and remembers the chosen theme skin across sessions under the PlayerPrefs
 * key "skin". The setter stores the skin's Index, and Awake restores the matching skin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zalletra;

public class SkinsManager : Singleton<SkinsManager>
{
    public List<ThemeSkin> ThemeSkins;
    public NonThemeSkin NonThemeSkin;
    public UISkin UISkin;
    public Config Config;

    private ThemeSkin activeThemeSkin;

    public ThemeSkin ActiveThemeSkin
    {
        get
        {
            return activeThemeSkin;
        }

        set
        {
            activeThemeSkin = value;
            PlayerPrefs.SetInt("skin", value.Index);
            PlayerPrefs.Save();
        }
    }

    protected override void Awake()
    {
        Application.targetFrameRate = 60;
        base.Awake();
        // With no stored value, GetInt returns 0, so the skin with Index 0 is chosen, and null
        // results if none matches.
        activeThemeSkin = ThemeSkins.Find(x => x.Index == PlayerPrefs.GetInt("skin"));
    }
}
