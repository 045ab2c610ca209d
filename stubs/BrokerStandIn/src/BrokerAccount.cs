// Stand-in for the broker's back office: one small sign-in account with its trading accounts,
// trades, positions and contracts, kept in memory, plus the OAuth tokens and sessions it hands out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace BrokerStandIn
{
    public class Contract
    {
        public long ConId;
        public string Symbol;
        public string Name;
        public string SecType;
        public string Exchange;
        public string Currency;
        public decimal Price;
        public decimal Increment;
        public string IssuerId;
    }

    public class Trade
    {
        public string Account;
        public long ConId;
        public string Side;
        public decimal Size;
        public decimal Price;
        public decimal Commission;
        public DateTime TimeUtc;
    }

    public class Position
    {
        public string Account;
        public long ConId;
        public decimal Quantity;
        public decimal AvgPrice;
    }

    public class Session
    {
        public string AccessToken;
        public string AccessTokenSecret;
        public string LiveSessionToken;
        public DateTime LiveSessionExpiresUtc;
        public string SessionId;
        public bool Authenticated;
        public string SelectedAccount;
    }

    public class BrokerAccount
    {
        public string UserName = "demo";
        public string Password = "demo-pass";
        public string ConsumerKey = "STANDINKEY";
        public string ConsumerSecret = "standin-consumer-secret";
        public bool IsPaper = true;
        public TimeSpan LiveSessionLifetime = TimeSpan.FromHours(24);
        public List<string> Accounts = new List<string> { "DU100001", "DU100002" };
        public List<string> Subscriptions = new List<string>();
        public Dictionary<long, Contract> Contracts = new Dictionary<long, Contract>();
        public List<Trade> Trades = new List<Trade>();
        public List<Position> Positions = new List<Position>();

        // request token -> (secret, callback, verifier)
        public Dictionary<string, string[]> RequestTokens = new Dictionary<string, string[]>();
        public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        public BrokerAccount()
        {
            AddContract(new Contract { ConId = 265598, Symbol = "AAPL", Name = "APPLE INC", SecType = "STK", Exchange = "NASDAQ", Currency = "USD", Price = 190.25m, Increment = 0.01m });
            AddContract(new Contract { ConId = 272093, Symbol = "MSFT", Name = "MICROSOFT CORP", SecType = "STK", Exchange = "NASDAQ", Currency = "USD", Price = 410.10m, Increment = 0.01m });
            AddContract(new Contract { ConId = 560001, Symbol = "T 4 1/2 11/15/33", Name = "US TREASURY N/B", SecType = "BOND", Exchange = "SMART", Currency = "USD", Price = 99.50m, Increment = 0.001m, IssuerId = "e1400715" });

            DateTime day = DateTime.UtcNow.Date.AddHours(14);
            Trades.Add(new Trade { Account = "DU100001", ConId = 265598, Side = "B", Size = 100, Price = 188.50m, Commission = 1.00m, TimeUtc = day.AddMinutes(5) });
            Trades.Add(new Trade { Account = "DU100001", ConId = 265598, Side = "S", Size = 40, Price = 191.00m, Commission = 1.00m, TimeUtc = day.AddMinutes(65) });
            Trades.Add(new Trade { Account = "DU100002", ConId = 272093, Side = "B", Size = 10, Price = 405.00m, Commission = 0.50m, TimeUtc = day.AddMinutes(30) });
            RebuildPositions();
        }

        private void AddContract(Contract contract)
        {
            Contracts[contract.ConId] = contract;
        }

        /// <summary>Positions follow from the trades: net size and average buy price per account and contract.</summary>
        public void RebuildPositions()
        {
            Positions = Trades.GroupBy(t => new { t.Account, t.ConId }).Select(g =>
            {
                decimal qty = g.Sum(t => t.Side == "B" ? t.Size : -t.Size);
                decimal bought = g.Where(t => t.Side == "B").Sum(t => t.Size);
                decimal avg = bought == 0 ? 0 : g.Where(t => t.Side == "B").Sum(t => t.Size * t.Price) / bought;
                return new Position { Account = g.Key.Account, ConId = g.Key.ConId, Quantity = qty, AvgPrice = Math.Round(avg, 4) };
            }).Where(p => p.Quantity != 0).ToList();
        }

        public static string NewToken(int bytes)
        {
            byte[] buffer = new byte[bytes];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
            }
            return Convert.ToBase64String(buffer).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public Session FindByAccessToken(string accessToken)
        {
            Session session;
            return (accessToken != null && Sessions.TryGetValue(accessToken, out session)) ? session : null;
        }

        public Session FindBySessionId(string sessionId)
        {
            return Sessions.Values.FirstOrDefault(s => s.SessionId != null && s.SessionId == sessionId && s.Authenticated);
        }
    }
}
