using System;
using UnityEngine;

    public enum ParameterEvents
    {
        VALUE       = 1 << 0,   //New Assigned Value
        ALARM       = 1 << 1,   //New Alarm Limit
        USER        = 1 << 2,   //User has touched the value
        ACTIVEVALUE = 1 << 3,   //Value that will be used
        RANGE       = 1 << 4,   //Range of Value has changed
        EVENTLOG    = 1 << 5,   //this Parameter has to be logged
        STATE       = 1 << 6,   //States must updated
        DISPLAY = 1 << 7,   //Element on the display changed
        _ANY = 0xFFFF // Any of the above
    }
