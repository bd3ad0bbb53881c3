// Reply of a back-end call made through API: whether it succeeded, and the
// response text (or the error message).
public delegate void APICallback(bool success, string response);
