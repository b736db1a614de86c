/// <summary>
/// reason for disconnect
/// </summary>
public enum DisconnectReason {
  /// <summary>
  /// Implicit values run 0 to 5; GRACEFUL, being 0, is the default of an unset field.
  /// </summary>
  GRACEFUL, //disconnect called by client or server
  SERVER_CLOSED, //server explicitly disconnects client
  CONNECTION_FAILED, //failed to connect by client
  ERROR,
  KICKED, //server decides to kick client
  RACE_ACTIVE
}
