/*
 * Holds the saved named colours in memory. The list is loaded once from SavedColorsDataBase in the
 * constructor, and the whole list is written back after each deletion.
 */
using System.Collections.Generic;

namespace ColorDetector.Models.Touch
{
    public class SavedColorsManagement
    {
        private List<NamedColor> colorsList;
        public List<NamedColor> ColorsList
        {
            get
            {
                return colorsList;
            }
            set
            {
                colorsList = value;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public SavedColorsManagement()
        {
            InitializeList();
        }

        private void InitializeList()
        {
            // Runs synchronously and replaces ColorsList with whatever LoadData returns.
            ColorsList = SavedColorsDataBase.LoadData();
        }

        internal void DeleteColor(NamedColor color)
        {
            // List.Remove drops only the first equal element, and the list is saved even if
            // nothing matched.
            ColorsList.Remove(color);
            SaveData();
        }

        internal void DeleteAllColor()
        {
            // An empty list skips the write.
            if (ColorsList.Count > 0)
            {
                ColorsList.Clear();
                SaveData();
            }
        }

        internal void SaveData()
        {
            SavedColorsDataBase.SaveData(ColorsList);
        }
    }
}
