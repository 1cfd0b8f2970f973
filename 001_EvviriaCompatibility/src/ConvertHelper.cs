using System;

namespace GarteNor.Helpers
{
    /// <summary>
    /// Builds option handlers that parse the option's text and pass the typed value on.
    /// </summary>
    public static class ConvertHelper
    {
        public static Action<string> ConvertBool(Action<bool> setter)
        {
            return val =>
            {
                switch (val.Trim().ToLowerInvariant())
                {
                    case "1": case "true": case "on": setter(true); break;
                    case "0": case "false": case "off": setter(false); break;
                    default: throw new FormatException("Not a boolean value: " + val);
                }
            };
        }

        public static Action<string> ConvertInt(Action<int> setter)
        {
            return val => setter(Int32.Parse(val.Trim()));
        }
    }
}
