/*
 * Supplies a fixed palette of eight named System.Drawing colors with ids 1 to 8. The palette is
 * never stored in the database. Projects keep only a ColorId, and ProjectRepository resolves it
 * against these ids, falling back to the first entry, Alice Blue, when no id matches.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DalviLia.repositories.color
{
    public class ColorRepository : IColorRepository
    {
        /// <summary>
        /// Each call builds a new list, so a caller that changes or reorders the items does not
        /// affect later calls.
        /// </summary>
        public List<ColorItem> GetAll()
        {
            return new List<ColorItem>()
            {
                new ColorItem()
                {
                    Id = 1,
                    Name = "Alice Blue",
                    Color = Color.AliceBlue
                },
                new ColorItem()
                {
                    Id = 2,
                    Name = "Light Green",
                    Color = Color.LightGreen
                },
                new ColorItem()
                {
                    Id = 3,
                    Name = "Light Salmon",
                    Color = Color.LightSalmon
                },new ColorItem()
                {
                    Id = 4,
                    Name = "Light Pink",
                    Color = Color.LightPink
                },
                new ColorItem()
                {
                    Id = 5,
                    Name = "Yellow",
                    Color = Color.Yellow
                },
                new ColorItem()
                {
                    Id = 6,
                    Name = "Aqua",
                    Color = Color.Aqua
                },
                new ColorItem()
                {
                    Id = 7,
                    Name = "Aquamarine",
                    Color = Color.Aquamarine
                },
                new ColorItem()
                {
                    Id = 8,
                    Name = "Azure",
                    Color = Color.Azure
                }
            };
        }
    }

    /// <summary>
    /// Links the numeric id kept in a project's ColorId to a display name and the actual color
    /// value.
    /// </summary>
    public class ColorItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }
    }
}
