/*
 * Plain serializable data holders; Data declares no fields, so JsonUtility fills nothing in it.
 */
using System;

[Serializable]
public class Source
{
    public string id;
    public string name;
    public string self;
}

[Serializable]
public class PostManData
{
    public string id;
    public Data data;
    public string channel;
}

[Serializable]
public class Data
{
}
