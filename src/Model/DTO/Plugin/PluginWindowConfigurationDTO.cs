using System.Collections.Generic;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// A plugin Window configuration
    /// </summary>
    public class PluginWindowConfigurationDTO
    {
        /// <summary>
        /// Window key, used to reference a Window in other places:
        /// selected menu items, html buttons (navigation)
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Default value is showMenus = true
        /// </summary>
        /// <remarks>At least whenever a Window configuration section exists in any metadata configuration</remarks>
        public bool ShowMenus { get; set; } = true;

        /// <summary>
        /// Size attributes for this Window
        /// </summary>
        public PluginWindowSizeDTO Size { get; set; } = new PluginWindowSizeDTO();

        /// <summary>
        /// shows this Window as a modal Window
        /// </summary>
        public bool IsModal { get; set; } = false;

        //Not all the items specified here shall be shown in the main Window
        public List<PluginMainMenuItemDTO> MenuItems { get; set; }

        /// <summary>
        /// Contains the categories that indicates what elements specified here
        /// shall be included as menu items, this is a kind of filter, if no categories are defined,
        /// then no menu items will be shown at all.
        /// </summary>
        public List<PluginMenuCategoryDTO> MenuCategories { get; set; }
    }

    /// <summary>
    /// Information referring to plugin ribbon window size
    /// </summary>
    public class PluginWindowSizeDTO
    {
        /// <summary>
        /// Minimum height for the plugin content resizing 
        /// </summary>
        private const int MIN_HEIGHT = 620;

        /// <summary>
        /// Minimum width for the plugin content resizing
        /// </summary>
        private const int MIN_WIDTH = 820;

        /// <summary>
        /// Initial height for the plugin content resizing
        /// </summary>
        private const double INITIAL_HEIGTH = 1080.0;

        /// <summary>
        /// Initial width for the plugin content resizing
        /// </summary>
        private const double INITIAL_WIDTH = 1920.0;

        /// <summary>
        /// Size ratio for the plugin window
        /// </summary>
        private const double WINDOWSIZE_RATIO = 1.0;

        /// <summary>
        /// Indicates whether the window can be resized
        /// </summary>
        public bool AllowResize { get; set; } = true;

        /// <summary>
        /// Gets or sets the plugin's minimum height attribute
        /// </summary>
        public double MinimumHeight { get; set; } = MIN_HEIGHT;

        /// <summary>
        /// Gets or sets the plugin's minimum width attribute
        /// </summary>
        public double MinimumWidth { get; set; } = MIN_WIDTH;

        /// <summary>
        /// Gets or sets the plugin's initial height attribute
        /// </summary>
        public double InitialHeight { get; set; } = INITIAL_HEIGTH;

        /// <summary>
        /// Gets or sets the plugin's initial width attribute
        /// </summary>
        public double InitialWidth { get; set; } = INITIAL_WIDTH;

        /// <summary>
        /// Gets or sets the plugin's size ratio attribute
        /// </summary>
        public double SizeRatio { get; set; } = WINDOWSIZE_RATIO;
    }
}
