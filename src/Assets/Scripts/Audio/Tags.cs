/*
 * Holds the tag string that the floor probe compares against collider tags.
 */
using System;
using UnityEngine;

public class Tags
{
    public const string Environment = "Environment";
}
