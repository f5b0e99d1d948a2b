/*
 * Exception for entity loading failures; the overloads that take a name add it to the message, and
 * the others pass their arguments straight to Exception.
 */
using System;

namespace SuperBernieWorld.Maps {
	public class EntityLoadException : Exception {
		public EntityLoadException() {
			
		}

		public EntityLoadException(string message) : base(message) {
			
		}

		public EntityLoadException(string message, Exception innerException) : base(message, innerException) {
			
		}

		public EntityLoadException(string message, string name) : base(
			AddNameToMessage(message, name)
		) {
			
		}

		public EntityLoadException(string message, Exception innerException, string name) : base(
			AddNameToMessage(message, name), innerException
		) {
			
		}

		static string AddNameToMessage(string message, string name) {
			if (string.IsNullOrEmpty(name)) {
				return message;
			}
			// A null or empty name leaves the message as it is; otherwise no period is doubled, so
			// "Bad type." and "Bad type" both become "Bad type. Name was 'x'."
			return message.EndsWith(".") ? message + " Name was '" + name + "'." : message + ". Name was '" + name + "'.";
		}
	}
}
