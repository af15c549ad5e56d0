/*
 * Init must run before ParseCode; it maps each AnalizType name, in any case, to its value.
 * ParseCode splits on semicolons: part 0 is the threshold in invariant culture, part 1 the time,
 * and parts 2 to 5 the trimmed channel types. Missing or unknown channels stay None, so "30;40;ic"
 * gives channel1 IC and the rest None; a missing time gives 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads a cartridge code of the form "threshold;ampTime;type1;type2;type3;type4", for example
/// "30;40;IC;SARS_CoV_2;FluA;None". An unknown type name reads as None.
/// </summary>
public class WizardCodeParser
{
  Dictionary<string, AnalizType> types;

  public void Init()
  {
    types = new Dictionary<string, AnalizType>(StringComparer.OrdinalIgnoreCase);
    foreach (AnalizType t in Enum.GetValues<AnalizType>())
    {
      types[t.ToString()] = t;
    }
  }

  public void ParseCode(string code, out WizardSelectedPreset preset)
  {
    string[] parts = code.Split(';');
    AnalizType[] channels = new AnalizType[4];
    for (int i = 0; i < 4; i++)
    {
      if (parts.Length > i + 2) types.TryGetValue(parts[i + 2].Trim(), out channels[i]);
    }
    preset = new WizardSelectedPreset
    {
      threshold = float.Parse(parts[0], CultureInfo.InvariantCulture),
      ampTime = parts.Length > 1 ? int.Parse(parts[1]) : 0,
      channel1 = channels[0],
      channel2 = channels[1],
      channel3 = channels[2],
      channel4 = channels[3]
    };
  }
}
