/*
 * Holds a serializable timetable: a Day owns rooms and each room owns subjects, so callers get a
 * room by id from the Day, then ask it for the subject at a slot start time.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RoomData
{
    public string Id;
    public List<Subject> subjects;

    public RoomData(string id)
    {
        Id = id;
        subjects = new List<Subject>();
    }

    /// <summary>
    /// The first subject in list order wins when several share a slot, and any startTime outside
    /// the six listed slots returns null.
    /// </summary>
    public Subject getSubjectAt(string startTime)
    {
        string[] times = {
            "08:15 UTC+2",
            "10:15 UTC+2",
            "12:15 UTC+2",
            "14:15 UTC+2",
            "16:15 UTC+2",
            "18:15 UTC+2"
            };

        foreach (Subject subject in subjects)
        {
            foreach (string time in times)
            {
                // The subject starting at the asked standard slot time, matched exactly, so a start
                // stored without the " UTC+2" suffix never matches; returns null when nothing matches.
                if (subject.start == time && time == startTime)
                {
                    return subject;
                }
            }
        }

        return null;
    }


}

[System.Serializable]
public class Day
{
    public List<RoomData> Rooms;

    public Day()
    {
        Rooms = new List<RoomData>();
    }

    /// <summary>
    /// Never returns null: an unknown id creates and appends an empty room, so even a plain lookup
    /// can grow Rooms.
    /// </summary>
    public RoomData getRoom(string id)
    {
        foreach (RoomData room in Rooms)
        {
            if (room.Id == id)
            {
                return room;
            }
        }

        RoomData newRoom = new RoomData(id);
        Rooms.Add(newRoom);
        return newRoom;
    }
}
