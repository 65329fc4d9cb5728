/*
 * Plain data holder for a currency entry: its type, label and integer value.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class CurrencyInfo : ICurrencyInfo
    {
        public string Type { get; set; }
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
