/*
 * Represents a playback instance as a GUID whose text form is "playback:" followed by the GUID in
 * the braced "B" format. Serialize and ToString produce that text, and Deserialize parses it back,
 * returning null for empty, wrongly shaped or unparsable input. Equality and hashing use only the
 * GUID. Also declares the PlaybackSourceDeletedException type.
 */
using System;

namespace Lantedor.StreamManagement
{
	public class PlaybackInstanceToken
	{
		private const char Delimiter = ':';

		private const string GuidSerializationFormat = "B";
		private const string TokenIdentifier = "playback";

		public static PlaybackInstanceToken Unlimited = new PlaybackInstanceToken(new Guid("ABCDE927-37FC-438A-9220-3EFFCCFABFAB"));

		private readonly Guid m_token;

		public PlaybackInstanceToken() : this(Guid.NewGuid()) { }

		public PlaybackInstanceToken(Guid token)
		{
			m_token = token;
		}

		public static PlaybackInstanceToken Deserialize(string token)
		{
			if (string.IsNullOrEmpty(token))
				return null;

			string[] tokens = token.Split(Delimiter);
			// Exactly two parts are required, so any extra ':' makes the token invalid, and the
			// prefix must match exactly, including case.
			if (tokens.Length != 2 || tokens[0] != TokenIdentifier)
				return null;

			Guid guid;
			if (!Guid.TryParseExact(tokens[1], GuidSerializationFormat, out guid))
				return null;

			return new PlaybackInstanceToken(guid);
		}

		public override bool Equals(object obj)
		{
			PlaybackInstanceToken psToken = obj as PlaybackInstanceToken;
			return psToken != null && psToken.m_token == m_token;
		}

		public override int GetHashCode()
		{
			return m_token.GetHashCode();
		}

		public string Serialize()
		{
			return string.Format("{0}{1}{2}", TokenIdentifier, Delimiter, m_token.ToString(GuidSerializationFormat));
		}

		public override string ToString()
		{
			return Serialize();
		}
	}

	public sealed class PlaybackSourceDeletedException : Exception
	{
		public PlaybackSourceDeletedException()
		{
		}

		public PlaybackSourceDeletedException(string message) : base(message)
		{
		}
	}
}
