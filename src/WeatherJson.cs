using System;

[Serializable]
public class Coord
{
    public double lon;
    public double lat;
}
[Serializable]
public class Clouds
{
    /// <summary>
    /// WeatherLoad dims the sun by this value divided by 200.
    /// </summary>
    public int all;
}
