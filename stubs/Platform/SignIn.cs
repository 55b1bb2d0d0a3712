// Stands in for the platform's sign-in service: a Steam client with no user signed in, so every ask for the
// player's name or for a login ticket is answered with that reason.
using System;

namespace FishOrDie.Platform
{
    public static class SignIn
    {
        public const string NoUser = "no Steam user is signed in";

        /// <summary>The signed-in user's name, as (name, error): none.</summary>
        public static void Persona(Action<string, string> named) => named(null, NoUser);

        /// <summary>A login ticket, as (ticket, error): none.</summary>
        public static void Ticket(Action<string, string> done) => done(null, NoUser);
    }
}
