/*
 * List form of player properties, the type GetPropertiesPayload returns and
 * ImportPropertiesPayload takes.
 */
using System.Collections.Generic;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IPlayerPropertiesPayload {
        List<IPlayerPropertyPayload> Properties { get; set; }
    }
}
