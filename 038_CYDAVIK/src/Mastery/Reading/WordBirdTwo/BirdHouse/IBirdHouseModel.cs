/*
 * Declares the bird house model contract, which exposes only a read-only BirdHouseViewData through
 * its single property.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal interface IBirdHouseModel
    {
        BirdHouseViewData ViewData { get; }
    }
}
