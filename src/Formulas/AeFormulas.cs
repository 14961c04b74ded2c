/*
 * Registers three formula functions in the "AE Functions" group, in both the full and light
 * function lists, that give formulas access to processed acoustic emission block results. Each
 * function finds the first channel in the main form's BlocksProcessed dictionary whose name
 * contains the given identifier, ignoring case. It then turns one or all of that channel's
 * BlockData entries into dictionaries keyed blockNr, triggerTime, energy, dateTime and accEnergy.
 * If the main form is absent, no channel matches, or the requested block is missing, the result is
 * NaN.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Elsys.FormulaInterface;

namespace AcousticEmissionPlugin.Formulas
{
    public class AeFormulas : AbstractMathFunction
    {

        public AeFormulas()
        {
            var aeGetValue = new TFuncRec("AEGETVALUE", "SN", TDataType.STRVAR, 
                AeGetValue, "aeGetValue(stringIdentifier, blockNr)", "aeGetValue(|,)", "AE Functions",
                "aeGetValue(stringIdentifier, blockNr)", "*", "aeGetValue(stringIdentifier, blockNr)");
            Functions.Add(aeGetValue);
            var aeGetValues = new TFuncRec("AEGETVALUES", "S", TDataType.STRVAR,
                AeGetValues, "aeGetValues(stringIdentifier)", "aeGetValues(|)", "AE Functions",
                "aeGetValues(stringIdentifier)", "*", "aeGetValues(stringIdentifier)");
            Functions.Add(aeGetValues);
            var aeGetLastValue = new TFuncRec("AEGETLASTVALUE", "S", TDataType.STRVAR,
                AeGetLastValue, "aeGetLastValue(stringIdentifier)", "aeGetLastValue(|)", "AE Functions",
                "aeGetLastValue(stringIdentifier)", "*", "aeGetLastValue(stringIdentifier)");
            Functions.Add(aeGetLastValue);

            // The same records are added to LightEditionFunctions, so all three functions are
            // offered there as well.
            LightEditionFunctions.Add(aeGetValue);
            LightEditionFunctions.Add(aeGetValues);
            LightEditionFunctions.Add(aeGetLastValue);
        }

        public IpValue AeGetValue(IIpContext ctx, string assignmentVar, IpValue[] args)
        {
            var id = args[0].StringValue;
            var blockNr = args[1].IntValue;

            // A missing main form yields NaN instead of an exception.
            var form1 = Form1.MainForm;
            if (form1 == null)
                return double.NaN;
            var dict = form1.BlocksProcessed;
            IAEChannel channel = null;
            // Matching is a substring test, so a short identifier such as "1" can match several
            // channel names. The first key in the dictionary's enumeration order wins.
            foreach (var key in dict.Keys)
            {
                if (key.Name.IndexOf(id, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    channel = key;
                    break;
                }
            }

            if (channel == null)
                return double.NaN;
            if (dict.TryGetValue(channel, out var blockDatalist))
            {
                // blockNr is a zero-based position in the processed list, not the block's own
                // BlockNr. With three entries, 0 to 2 succeed, while 3 or -1 give NaN.
                if (blockDatalist.Count == 0 || blockNr < 0 || blockNr >= blockDatalist.Count)
                    return double.NaN;
                return GetValue(blockDatalist[blockNr]);
            }

            return double.NaN;
        }

        public IpValue AeGetValues(IIpContext ctx, string assignmentVar, IpValue[] args)
        {
            var id = args[0].StringValue;

            var form1 = Form1.MainForm;
            if (form1 == null)
                return double.NaN;
            var dict = form1.BlocksProcessed;
            IAEChannel channel = null;
            foreach (var key in dict.Keys)
            {
                if (key.Name.IndexOf(id, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    channel = key;
                    break;
                }
            }

            if (channel == null)
                return double.NaN;

            // Unlike the other two functions, a matched channel with no blocks yields an empty
            // list rather than NaN.
            var dataList = new List<object>();
            if (dict.TryGetValue(channel, out var blockDatalist))
            {
                foreach (var blockData in blockDatalist)
                {
                    dataList.Add(GetValue(blockData));
                }
            }
            return dataList;
        }

        public IpValue AeGetLastValue(IIpContext ctx, string assignmentVar, IpValue[] args)
        {
            var id = args[0].StringValue;

            var form1 = Form1.MainForm;
            if (form1 == null)
                return double.NaN;
            var dict = form1.BlocksProcessed;
            IAEChannel channel = null;
            foreach (var key in dict.Keys)
            {
                if (key.Name.IndexOf(id, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    channel = key;
                    break;
                }
            }

            if (channel == null)
                return double.NaN;
            if (dict.TryGetValue(channel, out var blockDatalist))
            {
                if (blockDatalist.Count == 0)
                    return double.NaN;

                // Returns the entry at the highest index, so the result is a single dictionary
                // rather than a list.
                return GetValue(blockDatalist[blockDatalist.Count - 1]);
            }

            return double.NaN;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so a formula that changes it does not affect other
        /// results.
        /// </summary>
        Dictionary<object, IpValue> GetValue(BlockData blockData)
        {
            var dataDict = new Dictionary<object, IpValue>
            {
                {"blockNr", blockData.BlockNr },
                {"triggerTime", blockData.TriggerTime },
                {"energy", blockData.Energy },
                {"dateTime", blockData.DateTime },
                {"accEnergy", blockData.AccEnergy }
            };
            return dataDict;
        }
    }
}
