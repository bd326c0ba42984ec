/*
 * Reads a timetable JSON file and maps each room id in today's list to the start times of its
 * subjects; a missing file or a day with no rooms gives an empty dictionary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


public class SubjectType
{

    public Dictionary<string, List<string>> FileReader(string fileName)
    {


        Dictionary<string, List<string>> roomToDate = new Dictionary<string, List<string>>();
        if (File.Exists(fileName))
        {

            var json = File.ReadAllText(fileName);
            roomToDate = RoomToTimeReturner(json);
        }
        return roomToDate;
    }


    protected Dictionary<string, List<string>> SubjectIterator(List<RoomData> ListOfRooms)
    {
        Dictionary<string, List<string>> nameToDates = new Dictionary<string, List<string>>();
        
        for (int i = 0; i < ListOfRooms.Count; i++)
        {

            List<string> subjectTimes = new List<string>();

            List<Subject> subjects = ListOfRooms[i].subjects;

            for (int j = 0;  j< subjects.Count; j++)
            {
                // Only the part of start before its first space is kept, e.g. "09:15 extra"
                // becomes "09:15".
                subjectTimes.Add(subjects[j].start.Split(' ')[0]);
            }


            // Add throws on a room id already present, so ids in the day's list must be unique.
            nameToDates.Add(ListOfRooms[i].Id, subjectTimes);
        }

        return nameToDates;
    }

    public Dictionary<string, List<string>> RoomToTimeReturner(string file)
    {
        TimetableJson outputTimeTableJson = JsonUtility.FromJson<TimetableJson>(file);

        // The day is read once, so the result does not change after midnight.
        List<RoomData> ListOfRooms = outputTimeTableJson.getRoomsOfDay(DateTime.Now.DayOfWeek);

        if (ListOfRooms.Count == 0)
        {
            return new Dictionary<string,List<string>>();
        }

        return SubjectIterator(ListOfRooms);
    }

}
