/*
 * Exposes a constant version string through a read-only static property.
 */
using System;
using UnityEngine;

namespace Core {

  public class CoreVersion : MonoBehaviour {
    const String version = "0.2";

    public static String Version
    {
      get
      {
        return version;
      }
    }
  };
}
