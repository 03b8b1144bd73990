/*
 * A list of PipeModel entries that looks up an entry by name, returning the first exact match or
 * throwing.
 */
using System.Collections.Generic;

using System;

namespace coonda.conf
{
    public class PipeModelList : List<PipeModel>
    {
        public PipeModel getPipeModelByName(string name)
        {
            foreach (PipeModel p in this)
            {
                // Ordinal, case-sensitive comparison, so with duplicate names the earliest one
                // added wins.
                if (p.Name.Equals(name))
                {
                    return p;
                }
            }
            throw new Exception("No PipeModel defined in PageModel under '" + name + "'");
        }
    }
}
