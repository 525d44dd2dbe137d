/*
 * A serialisable holder for rate, speed and seconds values.
 */
using System;

[Serializable]
public class Rotation {
    public float Rate;
    public float Speed;
    public float Seconds;
}
