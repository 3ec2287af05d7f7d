// A player's points in one stat attribute (its index in StatLogics._statAttributes).
[System.Serializable]
public struct AttributeStruct
{
    public string _attributeName;
    public int _attributeID;
    public int _attributeValue;
}
