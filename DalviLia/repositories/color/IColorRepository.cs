/*
 * Read-only contract that returns the full list of color items.
 */
using System.Collections.Generic;

namespace DalviLia.repositories.color
{
    public interface IColorRepository
    {
        List<ColorItem> GetAll();
    }
}
