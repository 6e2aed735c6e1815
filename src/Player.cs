/*
 * Plain data record for a player: names, Facebook ID, profile picture, score and a
 * string-to-string data map.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player
{
    public string FirstName;
    public string Name;
    public string FacebookId;

    public Texture ProfilePic;
    public ulong Score;
    public Dictionary<string, string> Data;
    public void setProfilePic(Texture pic)
    {
        this.ProfilePic = pic;
    }
}
