/*
 * Holds menu items in one section per MenuSectionType and flattens them into a single child list.
 * Sections exist from construction, items go into a section at an optional position, and
 * PopulateChildrenMenus joins the sections in the order Enum.GetValues returns, closing each
 * non-empty one with a separator.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Enums;
using System.Linq;
using System;

namespace Workstation.ViewModel.Services.Menu
{
    public class MenuList
    {
        public Dictionary<MenuSectionType, MenuSection> Sections { get; } = new Dictionary<MenuSectionType, MenuSection>();

        public MenuList()
        {
            // Every enum value gets a section here, so later indexer lookups never miss for a
            // declared value.
            foreach (MenuSectionType item in Enum.GetValues(typeof(MenuSectionType)))
            {
                Sections.Add(item, new MenuSection());
            }
        }

        public void AddItemToSection(MenuSectionType section, MenuDataItem item, int index = -1)
        {
            Sections[section].AddMenuDataItem(item, index);
        }

        public List<MenuDataItem> PopulateChildrenMenus()
        {
            List<MenuDataItem> returnList = new List<MenuDataItem>();

            foreach (MenuSectionType enumValue in Enum.GetValues(typeof(MenuSectionType)))
            {                
                returnList.AddRange(Sections[enumValue].GetMenuItems());
            }

            return returnList;
        }
    }

    public class MenuSection
    {
        private List<MenuDataItem> _items { get; } = new List<MenuDataItem>();

        public List<MenuDataItem> GetMenuItems()
        {
            List<MenuDataItem> items = new List<MenuDataItem>();

            if (_items.Any())
            {
                items.AddRange(_items);
                items.Add(MenuFactories.MenuFactoryBase.GetSeparator());
            }

            return items;
        }

        public void AddMenuDataItem(MenuDataItem item, int index = -1)
        {
            // Out-of-range indexes append: with two items, -1 or 5 add at the end, while 1 inserts
            // between them.
            if (index < 0 || index > _items.Count)
            {
                _items.Add(item);
                return;
            }

            _items.Insert(index, item);
        }
    }
}
