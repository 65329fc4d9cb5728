/*
 * On Awake, sends Sentry one Info-level message and one empty exception, so adding it to a scene
 * produces two reports.
 */
using System;
using Sentry;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.CrashReporting
{
    public class SentryConfigTesting : MonoBehaviour
    {
        public void Awake()
        {
            SentrySdk.CaptureMessage("Test event", SentryLevel.Info);
            SentrySdk.CaptureException(new Exception());
        }
    }
}
