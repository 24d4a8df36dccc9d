/*
 * A Gigya reply that carries the friends list along with its success flag and status code.
 */
using System.Collections.Generic;

public delegate void GigyaFriendsCallback(bool succesfull, string statusCode, List<GigyaUser> friends);
