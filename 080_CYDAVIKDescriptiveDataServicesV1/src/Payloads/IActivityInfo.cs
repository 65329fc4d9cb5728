/*
 * Contract for an activity's descriptive fields, which ActivityInfo implements and the service
 * returns.
 */
using System;

namespace CYDAVIK.DescriptiveDataServices.V1.Payloads
{
    public interface IActivityInfo
    {
        string Type { get; set; }
        string Id { get; set; }
        string Label { get; set; }
        string Name { get; set; }
        int BuildId { get; set; }
    }
}
