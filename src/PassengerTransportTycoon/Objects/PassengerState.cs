/*
 * Lists the four states a passenger can be in.
 */
using UnityEngine;

namespace PassengerTransportTycoon.Objects {
    public enum PassengerState { Move, Business, Queue, Idle }
}
