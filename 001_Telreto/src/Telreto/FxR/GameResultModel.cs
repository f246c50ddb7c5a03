/*
 * Holds one game's score breakdown as long counters starting at zero, with no logic.
 */
using UnityEngine;

namespace Telreto.FxR
{
    public class GameResultModel : ModelBase
    {
        public long totalScore = 0;
        public long distance = 0;
        public long distanceScore = 0;
        public long comboScore = 0;
        public long killScore = 0;
        public long rubyScore = 0;
    }
}
