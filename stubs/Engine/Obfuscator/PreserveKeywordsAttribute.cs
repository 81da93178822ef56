// Stand-in for the obfuscator's PreserveKeywords attribute: marks names the obfuscator keeps; it does nothing here.
using System;

[AttributeUsage(AttributeTargets.All)]
public sealed class PreserveKeywordsAttribute : Attribute { }
