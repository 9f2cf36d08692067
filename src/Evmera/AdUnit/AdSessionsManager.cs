using System.Collections.Generic;
using System.Linq;
using Evmera.Communication;
using Evmera.Communication.Models;

namespace Evmera.AdUnit
{
    /// <summary>
    /// An ad session for each unit of the scene; asks for their ads and sends their summary at the end.
    /// </summary>
    internal class AdSessionsManager : IDestroyable
    {
        #region Fields
        private readonly List<AdSession> sessions;
        #endregion

        #region Properties
        // A unit that the game has destroyed is no longer checked.
        public Unit[] RenderedUnits => sessions.Where(s => s.Owner != null && s.Owner.IsRendered).Select(s => s.Owner).ToArray();
        #endregion

        #region Constructors
        public AdSessionsManager()
        {
            sessions = UnityEngine.Object.FindObjectsOfType<Unit>()
                .Select(unit => new AdSession(unit, session => Activate(new[] { session })))
                .ToList();

            Activate(sessions.Where(s => s.Owner.Configuration.ImmediateActivation || s.Owner.IsVisible));
        }
        #endregion

        #region Methods
        /// <param name="onlyImmediate">Only the sessions whose unit asks for an ad at once</param>
        public void ActivateAllSessions(bool onlyImmediate) =>
            Activate(sessions.Where(s => !onlyImmediate || s.Owner.Configuration.ImmediateActivation));

        public AdSession GetSession(int unitId) => sessions.FirstOrDefault(s => s.Owner.Id == unitId);

        public void Destroy()
        {
            var summary = sessions.Where(s => s.Data != null).Select(s => new SummaryData(s)).ToArray();
            if (summary.Length > 0)
            {
                SummaryRequest.Send(summary);
            }
            sessions.ForEach(s => s.Destroy());
        }

        private void Activate(IEnumerable<AdSession> toActivate)
        {
            // Nor does it ask for ads.
            var requested = toActivate.Where(s => s.Owner != null && !s.IsRequested).ToArray();
            if (requested.Length == 0) return;

            foreach (var session in requested)
            {
                session.IsRequested = true;
            }
            AdRequest.Send(requested.Select(s => new UnitData(s.Owner)).ToArray(), ads =>
            {
                foreach (var session in requested)
                {
                    session.Activate(ads.FirstOrDefault(ad => ad.adUnitId == session.Owner.Id));
                }
            });
        }
        #endregion
    }
}
