/*
 * Bundles a transponder list, its device and list identifiers, and a caption into one parameter
 * object.
 */
using System.Collections.Generic;
using BaseTypes;
using Providers.Satellite;

namespace UIC.AppWindows
{
    public class TransponderListEditorParams
    {
        public List<BaseTypes.TransponderInfo> TransponderList;
        public DeviceID DeviceID;
        public CTransponderListID TransponderListID;
        public string Caption;
    }
}
