/*
 * Maps pretest CIDs to a backdrop object and an icon colour, using a list filled in the inspector.
 * Both lookups compare CIDs exactly and return null or white when no entry matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public class LoadingScreenSingleColorIndexManager : MonoBehaviour
    {
        [System.Serializable]
        public struct LoadingScreenSingleColorData {
            public string CID;
            public GameObject SingleColorObject;
            /// <summary>
            /// Hex colour without the leading '#', which GetColorOfCID adds before parsing.
            /// </summary>
            public string IconHexValue;
        }

        public List<LoadingScreenSingleColorData> LoadingScreenSingleColorDatas;

        /// <summary>
        /// Returns the backdrop of the last entry whose CID matches, since the loop does not stop
        /// at the first match; returns null when none matches.
        /// </summary>
        public GameObject GetIndexOfCID( string CID )
        {
            GameObject retReference = null;
            bool bFoundColor = false;

            if ( LoadingScreenSingleColorDatas.Count > 0 )
            {
                for ( int i = 0; i < LoadingScreenSingleColorDatas.Count; i++ )
                {
                    if ( LoadingScreenSingleColorDatas[i].CID == CID )
                    {
                        retReference = LoadingScreenSingleColorDatas[i].SingleColorObject;
                        bFoundColor = true;
                    }
                }
            }

            // if not found the color we need, we won't have it
            if ( !bFoundColor && !string.IsNullOrEmpty( CID ) )
            {
                // A null or empty CID returns null without logging.
                Debug.LogError( "Did not find a single color index for this Pretest = " + CID );
            }

            return retReference;
        }

        /// <summary>
        /// The first matching entry wins here; with no match the result is white.
        /// </summary>
        public Color GetColorOfCID( string CID )
        {
            Color retColor = Color.white;
            foreach ( LoadingScreenSingleColorData data in LoadingScreenSingleColorDatas )
            {
                if ( data.CID == CID )
                {
                    // For example, an IconHexValue of "FF8800" is parsed as "#FF8800".
                    ColorUtility.TryParseHtmlString( "#" + data.IconHexValue, out retColor );
                    break;
                }
            }
            return retColor;
        }
    }
}
