/*
 * Declares an empty singleton that has no members of its own.
 */
using UnityEngine;
using Core;

public class LNM : Core.Singleton<LNM>
{
}
