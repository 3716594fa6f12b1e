// Localization.StringTable is the string pool Strings.StringTable under another namespace name.
global using Localization = Strings;
