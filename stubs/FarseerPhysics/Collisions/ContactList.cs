// Part of a small replacement for the Farseer Physics 2.x API used by the game: the contacts of
// a touching pair, handed to the collision callbacks.
using System.Collections.Generic;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// The contact points of one pair of geoms in the current step.
    /// </summary>
    public class ContactList : List<Contact>
    {
    }
}
