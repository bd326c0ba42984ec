/*
 * Serializable classes holding one weather reading as a nested tree: a list of condition entries
 * with id and icon, a temperature, cloud cover and coordinates.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coord
{
    public double lon;
    public double lat;
}
[Serializable]
public class Clouds
{
    public int all;
}
[Serializable]
public class Weather
{
    public int id;
    public string icon;
}
[Serializable]
public class Main
{
    public float temp;
}
[Serializable]
public class WeatherJson
{
    public List<Weather> weather;
    public Main main;
    public Clouds clouds;
}
