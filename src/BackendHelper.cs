// Reads values of the signed-in user for display.
public static class BackendHelper
{
    // 0 before login or for a currency the user has no balance of.
    public static int GetBalance(string currencyID)
    {
        User user = User.Me;
        BackendBalance balance = user != null && user.Balances != null ? user.GetBalanceDef(currencyID) : null;
        return balance != null ? balance.Amount : 0;
    }
}
