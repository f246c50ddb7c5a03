/*
 * Defines five string constants naming the premium, ticket, normal, refresh and single-blind
 * gotcha variants, so callers share one spelling.
 */
using UnityEngine;

namespace Telreto.FxR
{
    public class GotchaStatic
    {
        public const string Premium = "premium_gotcha";
        public const string Ticket = "ticket_gotcha";
        public const string Normal = "gotcha";
        public const string Refresh = "refresh_gotcha";
        public const string BlindSingle = "single_blind_gotcha";
    }
}
