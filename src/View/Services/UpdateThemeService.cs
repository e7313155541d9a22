/*
 * Builds the list of resource dictionaries that make up the application's look: three shared
 * dictionaries plus one theme dictionary chosen by IsEasyAccess. Each path is a relative resource
 * loaded with Application.LoadComponent, so every call loads the dictionaries afresh. Changing
 * IsEasyAccess between calls switches the theme returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Services
{
    public class UpdateThemeService
    {
        const string MainSkinResPath = "/Skins/MainSkin.xaml";
        const string MainImagesResPath = "/Skins/MainImages.xaml";
        const string PropertiesFromSpecResPath = "/Skins/PropertiesFromSpec.xaml";
        public UpdateThemeService(bool isEasyAccess)
        {
            IsEasyAccess = isEasyAccess;
        }

        public bool IsEasyAccess { get; set; }
        public List<ResourceDictionary> GetLastestThemes()
        {
            string themeResPath;
            if (IsEasyAccess)
            {
                themeResPath = "/Skins/EasyAccessTheme.xaml";
            }
            else
            {
                themeResPath = "/Skins/DefaultTheme.xaml";
            }

            List<ResourceDictionary> list = new List<ResourceDictionary>(3);
            ResourceDictionary skin = Application.LoadComponent(new Uri(MainSkinResPath, UriKind.Relative)) as ResourceDictionary;
            list.Add(skin);
            ResourceDictionary images = Application.LoadComponent(new Uri(MainImagesResPath, UriKind.Relative)) as ResourceDictionary;
            list.Add(images);
            ResourceDictionary fromSpec = Application.LoadComponent(new Uri(PropertiesFromSpecResPath, UriKind.Relative)) as ResourceDictionary;
            list.Add(fromSpec);
            // The theme comes last, after the three shared dictionaries. If a resource's root is
            // not a ResourceDictionary, the as cast adds null to the list instead of failing.
            ResourceDictionary themeSpec = Application.LoadComponent(new Uri(themeResPath, UriKind.Relative)) as ResourceDictionary;
            list.Add(themeSpec);

            return list;
        }
    }
}
