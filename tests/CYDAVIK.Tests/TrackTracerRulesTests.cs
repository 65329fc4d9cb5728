/*
 * Builds TrackTracer's paint canvas, blurt and uppercase painter, then three gates lying along x
 * at 0, 1 and 2. These are registered as the painter's path points, in that order. Private fields
 * the prefab would hold are set by reflection. Each trace test moves the blurt onto one gate and
 * ticks the engine loop once, so the game can react to the new position. The painter's
 * TraceComplete raisings are counted in _completions. EngineLoop.Reset in both the constructor and
 * Dispose keeps each test's objects out of the others' process-wide loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.TrackTracer;
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;
using CYDAVIK.Mastery.Reading.TrackTracer.GameWorld;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// TrackTracer strokes: the blurt has to pass the stroke's gates in path order; a gate touched out of
    /// order does not count, and the stroke is complete (once) when the last gate is passed. The painter,
    /// its gates and the blurt are the game's own components, set up as the letter prefab holds them.
    /// </summary>
    [Collection("EngineLoop")]
    public class TrackTracerRulesTests : IDisposable
    {
        private readonly PaintCanvas _canvas;
        private readonly PointerPainter _painter;
        private readonly BlurtMover _blurt;
        private readonly List<TraceTracker> _gates = new List<TraceTracker>();
        private int _completions;

        public TrackTracerRulesTests()
        {
            EngineLoop.Reset();
            var canvas = _canvas = new GameObject("PaintCanvas").AddComponent<PaintCanvas>();
            var blurtObject = new GameObject("Blurt");
            // The blurt is a 0.2 box, spanning ±0.1 around its position.
            blurtObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            _blurt = blurtObject.AddComponent<BlurtMover>();
            // Starting at x = -5 keeps it clear of every gate until a test moves it.
            _blurt.transform.position = new Vector3(-5f, 0f, 0f);
            canvas._blurtMover = _blurt;
            canvas._starMesh = new GameObject("Star");

            _painter = new GameObject("Uppercase").AddComponent<PointerPainter>();
            Serialize("_baseOutlinedLetter", Letter("Outline"));
            Serialize("_solidWhiteLetter", Letter("Solid"));
            Serialize("_strokeObjects", new List<GameObject> { new GameObject("Stroke0") });
            // Four empty per-stroke entries; SetupTrackers is later called with stroke indices 1
            // and 2, inside this range.
            Serialize("_strokeGuideList", new[] { new ListGameObjects(), new ListGameObjects(), new ListGameObjects(), new ListGameObjects() });
            Serialize("_strokePawList", new[] { new ListGameObjects(), new ListGameObjects(), new ListGameObjects(), new ListGameObjects() });
            Serialize("_strokeTrackerList", new[] { new ListTrackers(), new ListTrackers(), new ListTrackers(), new ListTrackers() });
            _painter.Initialize(canvas, null);
            _painter.TraceComplete += _ => _completions++;

            for (var i = 0; i < 3; i++)
            {
                var gate = new GameObject("Gate" + i);
                gate.transform.position = new Vector3(i, 0f, 0f);
                // Each gate spans ±0.25 in x, and neighbouring gates are 1 apart. A blurt at x = 1
                // spans 0.9 to 1.1 and overlaps only gate 1.
                gate.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.001f, 0.001f);
                _gates.Add(gate.AddComponent<TraceTracker>());
            }
            // The gates become path points before SetupTrackers runs, and painting is enabled
            // last.
            _painter.CurrentPathPoints.AddRange(_gates);
            _painter.SetupTrackers();
            _painter.SetPaintingEnabled(true);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        private static GameObject Letter(string name)
        {
            var letter = new GameObject(name);
            letter.AddComponent<MeshFilter>();
            letter.AddComponent<MeshRenderer>();
            return letter;
        }

        private void Serialize(string field, object value)
        {
            // If a field is renamed, GetField returns null and SetValue throws a
            // NullReferenceException, so the test fails there.
            typeof(PointerPainter).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(_painter, value);
        }

        private void MoveBlurtTo(int gate)
        {
            _blurt.transform.position = _gates[gate].transform.position;
            // One frame so the game can see the blurt's new position.
            EngineLoop.Tick();
        }

        [Fact]
        public void GatesCountOnlyInPathOrderAndTheLastOneCompletesTheStrokeOnce()
        {
            // Gate 1 touched before gate 0 is out of order, so all three gates remain.
            MoveBlurtTo(1);
            Assert.Equal(3, _painter.CurrentPathPoints.Count);

            MoveBlurtTo(0);
            MoveBlurtTo(1);
            // Gates 0 then 1 in order leave only gate 2, and the stroke is not yet complete.
            Assert.Equal(new[] { _gates[2] }, _painter.CurrentPathPoints);
            Assert.Equal(0, _completions);

            MoveBlurtTo(2);
            // The stroke's completion is checked one frame after the last gate is reached.
            EngineLoop.Tick();
            Assert.Empty(_painter.CurrentPathPoints);
            Assert.Equal(1, _completions);
        }

        [Fact]
        public void NothingIsTracedWhilePaintingIsOff()
        {
            _painter.SetPaintingEnabled(false);

            MoveBlurtTo(0);

            // The blurt sits on gate 0, the next one in order, yet nothing is removed while
            // painting is off.
            Assert.Equal(3, _painter.CurrentPathPoints.Count);
        }

        [Fact]
        public void EachLetterTransitionPutsANewNumeralFromItsPrefabAtTheCentre()
        {
            var centre = new GameObject("Centre").transform;
            typeof(PaintCanvas).GetField("_centeredAttachPoint", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_canvas, centre);
            // The painter itself is the only numeral prefab, so index 0 refers to it.
            typeof(PaintCanvas).GetField("_numeralPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_canvas, new List<PointerPainter> { _painter });

            _canvas.TransitionToLetter(0);
            _canvas.TransitionToLetter(0);
            EngineLoop.Tick();

            // Two transitions and one frame leave a single numeral under the centre; NotSame shows
            // it is a new copy, not the prefab.
            PointerPainter numeral = Assert.Single(centre.GetComponentsInChildren<PointerPainter>());
            Assert.NotSame(_painter, numeral);
        }

        private static Transform Stroke(params float[] xs)
        {
            var root = new GameObject("Trackers").transform;
            foreach (var x in xs)
            {
                var gate = new GameObject("Tracker").transform;
                // Trackers sit at y = 2 in the order given, so a stroke of 5, 6, 7 runs along +x.
                gate.position = new Vector3(x, 2f, 0f);
                gate.SetParent(root);
            }
            return root;
        }

        [Fact]
        public void EachGateFacesAlongItsStrokeAndADotStrokeGetsItsOneGate()
        {
            var stroke = Stroke(5f, 6f, 7f);
            _painter.SetupTrackers(stroke, 1);
            foreach (Transform gate in stroke)
            {
                // Every gate, the last included, has to face +x.
                Assert.True(gate.forward.x > 0.99f, gate.position + " faces " + gate.forward);
            }

            var dot = Stroke(5f);
            _painter.SetupTrackers(dot, 2);
            // A stroke with a single tracker still gets a TraceTracker.
            Assert.NotNull(dot.GetChild(0).GetComponent<TraceTracker>());
        }

        [Fact]
        public void AFinishedActivityEndsAsPassAndLeavingEndsAsCancel()
        {
            // Win maps to "PASS" and Exit to "CANCEL".
            Assert.Equal("PASS", new TrackTracerEndActivityDataPayload(GameEndType.Win).Score);
            Assert.Equal("CANCEL", new TrackTracerEndActivityDataPayload(GameEndType.Exit).Score);
        }
    }
}
