using System.Collections.Generic;

namespace ObreRen.Module.TCCP.Models
{
    /// <summary>
    /// The phone's extra abilities, as the controller sends them in CMD_60003.
    /// </summary>
    public class TccpExAbilityModel
    {
        public static string MOUSE_BUTTON = VelroRen.App.ShortcutKeyability;
        public static string NETWORK_SHARING = "com.meldaria.network_sharing";

        public List<TccpExAbility> contents { get; set; }

        public class TccpExAbility
        {
            public string servicename { get; set; }
        }
    }
}
