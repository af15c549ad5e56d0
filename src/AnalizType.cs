/// <summary>The assay type of one channel; None leaves the channel unused.</summary>
public enum AnalizType { None, IC, SARS_CoV_2, FluA, FluB, RSV }
