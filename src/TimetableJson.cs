/*
 * Holds a serializable weekly timetable with one Day per weekday, and sorts Subject records into
 * the room lists of their day.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TimetableJson
{
    public Day Monday;
    public Day Tuesday;
    public Day Wednesday;
    public Day Thursday;
    public Day Friday;

    public TimetableJson()
    {
        Monday = new Day();
        Tuesday = new Day();
        Wednesday = new Day();
        Thursday = new Day();
        Friday = new Day();
    }

    public List<RoomData> getRoomsOfDay(DayOfWeek day)
    {
        // DayOfWeek counts Sunday as 0 and Saturday as 6, which getDayByNumber maps to null, so
        // weekends yield an empty list.
        var current = getDayByNumber((int)day);
        if (current != null)
        {
            return current.Rooms;
        }
        return new List<RoomData>();
    }

    public Day getDayByNumber(int day)
    {
        if (day == 1) return Monday;
        if (day == 2) return Tuesday;
        if (day == 3) return Wednesday;
        if (day == 4) return Thursday;
        if (day == 5) return Friday;
        return null;
    }

    internal void Add(Subject sub)
    {
        // A weekday outside 1 to 5 drops the subject silently.
        var day = getDayByNumber(sub.weekday);
        if (day == null)
        {
            return;
        }
        var room = day.getRoom(sub.room);
        room.subjects.Add(sub);
    }
}
[Serializable]
public class Subject
{
    public string start;
    public string et;
    public string en;
    public string type;
    public string room;
    public string course_version_uuid;
    public List<string> group_uuids;
    /// <summary>
    /// Uses 1 for Monday through 5 for Friday, as read by getDayByNumber.
    /// </summary>
    public int weekday;
    public int students;
    public string Teacher;
}
