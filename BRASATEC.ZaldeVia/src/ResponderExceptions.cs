/*
 * Defines four exception types with no extra members. They carry at most a message, so callers can
 * tell the cases apart only by type.
 */
using System;

namespace BRASATEC.ZaldeVia {
public class ResponderErrorException : Exception {
	public ResponderErrorException(string message) : base(message) {
	}
}
public class ResponderStopException : Exception {
	public ResponderStopException() {
	}
	public ResponderStopException(string strMessage) : base(strMessage) {
	}
}
public class RespondentReloadPageException : Exception {
	public RespondentReloadPageException() {
	}
}
public class RestartAnsweringPageException : Exception {
	public RestartAnsweringPageException() {
	}
}
}
