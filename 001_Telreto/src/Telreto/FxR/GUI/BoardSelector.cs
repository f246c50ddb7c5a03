/*
 * Keeps a list of GotchaBoardController boards and finds one either by board class or by position.
 * Position lookups sort the list once, using Sorters.GotchaBoardSortByIndex, and reuse that order
 * until Clear resets the flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class BoardSelector
    {
        private List<GotchaBoardController> boards;
        private bool isSorted;

        public BoardSelector()
        {
            boards = new List<GotchaBoardController>();
        }

        public void Add(GotchaBoardController t)
        {
            boards.Add(t);
        }

        public void Clear()
        {
            boards.Clear();
            isSorted = false;
        }

        public int Count
        {
            get { return boards.Count; }
        }

        public GotchaBoardController this[string boardclass]
        {
            get
            {
                for (int i = 0; i < boards.Count; ++i)
                {
                    // Only the stored class is lowercased, so callers must pass the class already
                    // in lowercase or nothing matches and null comes back.
                    if (boards[i].BoardClass.ToLower() == boardclass)
                    {
                        return boards[i];
                    }
                }
                return null;
            }
        }

        public GotchaBoardController this[int index]
        {
            get
            {
                // The sort happens on the first index access, not when boards are added.
                if (!isSorted)
                {
                    boards.Sort(Sorters.GotchaBoardSortByIndex);
                    isSorted = true;
                }
                return boards[index];
            }
        }
    }
}
