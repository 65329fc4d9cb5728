using System;

namespace CYDAVIK.Reading.TokensService.Data
{
    /// <summary>
    /// Colors that are supported by default with the system.
    /// There are expectations for each of the serialized lists to have a material that will load for each of the appropriate colors.
    /// </summary>
    [Serializable]
    public enum TokenMaterialColor
    {
        // --- PLEASE READ ---
        //
        // Currently, the dictionaries in the following files look for the enum names *exactly* as they
        // are spelled here. If you change the enum names here, you MUST update these references as well
        // with the new enum names.
        //
        // - 2DTokenColorMaterials.asset
        // - CouncilTheme.asset
        // - PrefabManager.asset (Find ColorMaterials references and search by name)

        Red,
        Orange,
        Yellow,
        Blue,
        Green,
        Purple,
        White,
        Pink,
        /// <summary>
        /// This is a request for the factory to pick a colour. The colour picker never returns it.
        /// </summary>
        Random, // this is an enum that is used for random colors
    }
}
