/*
 * A Zenject installer that registers no bindings of its own. It hands the scene container to four
 * types through their static ZenjectContainer members, so code in those types can resolve
 * dependencies from it.
 */
using UnityEngine;
using Zenject;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.Videos;
using CYDAVIK.Reading.Shell;

namespace CYDAVIK.Mastery.Reading.LegacyPort
{
    public class LegacyPortGameContext : MonoInstaller
    {
        public override void InstallBindings()
        {
            GameSessionService.ZenjectContainer = Container;
            GamesSetup.ZenjectContainer = Container;
            LearningAnalyticsService.ZenjectContainer = Container;
            VideoPlayerLearningAnalyticsReporter.ZenjectContainer = Container;
        }
    }
}
