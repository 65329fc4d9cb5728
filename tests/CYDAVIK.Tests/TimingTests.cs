/*
 * Drives CoroutineService by hand through EngineLoop.Tick, so the test chooses how much time each
 * frame adds. One test checks that a timed wait and a wait on another coroutine finish only once
 * enough ticked time has passed, and in order. The other checks that killing by tag stops only
 * coroutines run with that tag.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    [Collection("EngineLoop")]
    public class TimingTests
    {
        private static IEnumerator<float> Wait(CoroutineService service, float seconds, List<string> log, string name)
        {
            yield return service.WaitForSeconds(seconds);
            log.Add(name);
        }

        private static IEnumerator<float> WaitForOther(CoroutineService service, List<string> log)
        {
            yield return service.WaitUntilDone(service.RunCoroutine(Wait(service, 1f, log, "inner")));
            log.Add("outer");
        }

        private static IEnumerator<float> Count(int[] counter)
        {
            while (true)
            {
                counter[0]++;
                yield return 0f;
            }
        }

        [Fact]
        public void ACoroutineWaitsItsSecondsOnTheFrameLoop()
        {
            // The frame loop is process-wide, so it is reset first to keep other tests' time and
            // coroutines out of this run.
            EngineLoop.Reset();
            var service = new CoroutineService();
            var log = new List<string>();
            service.RunCoroutine(WaitForOther(service, log));

            // Three ticks of 0.25 s add up to 0.75 s, short of the inner coroutine's 1 s, so
            // nothing is logged yet.
            for (int i = 0; i < 3; i++)
                EngineLoop.Tick(0.25f);
            Assert.Empty(log);

            EngineLoop.Tick(0.25f);
            EngineLoop.Tick(0.25f);
            // "outer" waits on the inner coroutine through WaitUntilDone, so it always logs after
            // "inner".
            Assert.Equal(new[] { "inner", "outer" }, log);
        }

        [Fact]
        public void AKillByTagStopsOnlyThatTag()
        {
            EngineLoop.Reset();
            var service = new CoroutineService();
            // The counters are one-element arrays because an iterator cannot take ref parameters,
            // yet the test must read what it writes.
            int[] killed = { 0 };
            int[] kept = { 0 };
            service.RunCoroutine(Count(killed), "round");
            service.RunCoroutine(Count(kept), "hud");
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.Equal(2, killed[0]);

            // One coroutine carries the tag "round", so the kill reports 1, and the "round"
            // counter stays at 2 from here on.
            Assert.Equal(1, service.KillCoroutines("round"));
            EngineLoop.Tick();
            EngineLoop.Tick();

            Assert.Equal(2, killed[0]);
            Assert.Equal(4, kept[0]);
        }
    }
}
