/// <summary>
/// Three shader modes, Default, Dim and Flash; Default is zero.
/// </summary>
public enum SymbolShader { Default, Dim, Flash }

