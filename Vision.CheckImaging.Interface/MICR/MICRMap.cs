/*
 * Splits a MICR line into routing, on-us, aux on-us, amount, external processing code, serial and
 * account fields. The line must use ':' for transit, '<' for on-us, ';' for amount and '=' for
 * dash, which are the symbols MICRNormalize outputs. The trimmed line is reversed, so every symbol
 * position counts from the right end. MapMicr records those positions once, and each later step
 * cuts substrings between them and reverses each result back. The constructor runs the steps in a
 * fixed order because later steps read fields and positions that earlier ones set, and it stores
 * any failure in ParseException instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vision.CheckImaging.Interface.MICR
{
    public class MICRMap
    {
        private string _micr;
        /// <summary>
        /// Every index held in the four position lists refers to this string, so index 0 is the
        /// rightmost character of the line.
        /// </summary>
        private string _micrReversed;
        private List<int> _onUsMap;
        private string _onUs;
        private List<int> _auxOnUsMap;
        private string _auxOnUs;
        private List<int> _routingMap;
        private string _routing;
        private List<int> _amountMap;
        private string _amount;
        private string _externalProcessingCode;
        private string _serial;
        private string _accountNumber;
        char[] delims = new char[] { ':', '<', ';' };

        /// <summary>
        /// This getter and the seven below return an empty string for a field that was never set,
        /// including fields left unparsed after a failure.
        /// </summary>
        public string RawMICR
        {
            get
            {
                if (_micr != null)
                {
                    return _micr;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string RoutingTransit
        {
            get
            {
                if (_routing != null)
                {
                    return _routing;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string OnUs
        {
            get
            {
                if (_onUs != null)
                {
                    return _onUs;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string AuxOnUs
        {
            get
            {
                if (_auxOnUs != null)
                {
                    return _auxOnUs;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string Amount
        {
            get
            {
                if (_amount != null)
                {
                    return _amount;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string SerialNumber
        {
            get
            {
                if (_serial != null)
                {
                    return _serial;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string AccountNumber
        {
            get
            {
                if (_accountNumber != null)
                {
                    return _accountNumber;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string ExternalProcessingCode
        {
            get
            {
                if (_externalProcessingCode != null)
                {
                    return _externalProcessingCode;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Null when every step finished; otherwise it holds the exception that stopped parsing,
        /// and fields set before it keep their values.
        /// </summary>
        public Exception ParseException { get; private set; }

        public MICRMap(string micr)
        {
            micr = micr?.Trim();
            if (string.IsNullOrWhiteSpace(micr))
            {
                // Blank input throws here, whereas errors in the parse steps are caught below.
                throw new InvalidOperationException("MICR provided is null or whitespace.");
            }

            _micr = micr;
            // Trimming first leaves no outer spaces, so ReverseString's own trim cannot shift
            // positions in the reversed copy.
            _micrReversed = ReverseString(micr);
            _onUsMap = new List<int>();
            _auxOnUsMap = new List<int>();
            _routingMap = new List<int>();
            _amountMap = new List<int>();

            try
            {
                // Order matters: ParseAmount may append a position to _amountMap that ParseOnUs
                // and TryFindSerialNumber read, ParseExternalProcessingCode may split the _auxOnUs
                // that ParseAuxOnUs set, and the serial must exist before ParseAccountNumber drops
                // pieces equal to it.
                MapMicr();
                ParseAmount();
                ParseOnUs();
                ParseRouting();
                ParseAuxOnUs();
                ParseExternalProcessingCode();
                TryFindSerialNumber();
                ParseAccountNumber();
            }
            catch (Exception ex)
            {
                ParseException = ex;
            }
        }

        /// <summary>
        /// Takes the serial from the on-us field when there is no aux on-us, and from the aux on-us
        /// otherwise, then strips '?' characters and clears any result shorter than three
        /// characters.
        /// </summary>
        private void TryFindSerialNumber()
        {
            // check if micr contains a separate SerialNumber field
            if (string.IsNullOrEmpty(_auxOnUs))
            {
                // This first pick, the on-us text left of its first '<', is replaced below
                // whenever the rightmost on-us symbol is not the line's last character. Indexing
                // _onUsMap[0] throws when no '<' lies right of the routing field, which ends
                // parsing before the account number.
                if (_onUsMap.Count > 1)
                {
                    string[] onUsParts = _onUs.Split(new char[] { '<' });
                    _serial = onUsParts[0].Trim();
                }

                // start of sequence from right.
                if (_onUsMap[0] != 0)
                {
                    // if SerialNumber is before amount in micr. 
                    if (_amountMap.Count != 0)
                    {
                        // we go from right to left, so the amount comes first, then sn, then onUs.
                        _serial = _micrReversed.Substring(_amountMap[_amountMap.Count - 1] + 1, (_onUsMap[0] - _amountMap[_amountMap.Count - 1] - 1));
                    }
                    else
                    {
                        // Example: ':111: 22<0101' reverses to '1010<22 :111:' with the on-us
                        // symbol at 4, so the first four characters '1010' are taken and reversed
                        // back to '0101'.
                        _serial = _micrReversed.Substring(0, _onUsMap[0]);
                    }
                    _serial = ReverseString(_serial);
                }
                // if SerialNumber not part of sequence from left
                else if (_onUs.Contains('='))
                {
                    // The serial is the on-us text before the first '=', or before the first '<'
                    // when that comes earlier and is not at the start.
                    int index = _onUs.IndexOf('=');
                    int onUsSymbolIndex = _onUs.IndexOf('<');
                    if (onUsSymbolIndex > 0 && onUsSymbolIndex < index)
                    {
                        index = onUsSymbolIndex;
                    }
                    _serial = _onUs.Substring(0, index);
                    _serial = _serial.Trim();
                }
            }
            // if MICR contains separate SerialNumber field
            else
            {
                // Aux on-us becomes the serial only when it has no dash and more than two
                // characters.
                if (!_auxOnUs.Contains('=') && _auxOnUs.Length > 2)
                {
                    _serial = _auxOnUs;
                }
            }
            if (_serial != null && _serial.Contains("?"))
            {
                _serial = _serial.Replace("?", string.Empty).Trim();
            }
            if (_serial != null && _serial.Length < 3)
            {
                _serial = string.Empty;
            }
        }

        private string ReverseString(string value)
        {
            if (value == null)
            {
                return null;
            }

            if(value == string.Empty)
            {
                return string.Empty;
            }

            var charArray = value.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray).Trim();
        }

        /// <summary>
        /// One pass over the reversed line sorts each symbol's position: ';' goes to amount and ':'
        /// to routing, while '&lt;' goes to on-us until the first ':' is met and to aux on-us after
        /// it. Each list is thus ordered right to left, so ':111: 22&lt;0101' gives on-us [4] and
        /// routing [8, 12].
        /// </summary>
        private void MapMicr()
        {
            for (int i = 0; i < _micrReversed.Length; i++)
            {
                char c = _micrReversed[i];
                if (delims.Contains(c))
                {
                    switch (c)
                    {
                        case ';':
                            _amountMap.Add(i);
                            break;
                        case '<':
                            if (_routingMap.Count > 0)
                            {
                                _auxOnUsMap.Add(i);
                            }
                            else
                            {
                                _onUsMap.Add(i);
                            }
                            break;
                        case ':':
                            _routingMap.Add(i);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Two amount symbols bracket the amount, and a lone symbol at the far right is handled
        /// below. A lone symbol elsewhere takes the text right of it, and none or more than two
        /// symbols give an empty amount.
        /// </summary>
        private void ParseAmount()
        {
            if (_amountMap.Count == 0)
            {
                _amount = string.Empty;
            }
            else if (_amountMap.Count == 2)
            {
                // Example: a line ending ';0000001000;' has symbols at 0 and 11, so the ten
                // characters from index 1 are taken.
                _amount = _micrReversed.Substring(_amountMap[0] + 1, (_amountMap[1] - _amountMap[0] - 1));
            }
            else if (_amountMap.Count == 1)
            {
                if (_amountMap[0] == 0)
                {
                    // A single amount symbol at the right end means the amount runs from just
                    // left of it up to the first space or '>'. That position is kept as the
                    // amount's left end, as a second symbol would be, for on-us and the serial.
                    int end = _micrReversed.IndexOfAny(new char[] { ' ', '>' });
                    // With neither a space nor '>' present, IndexOfAny returns -1, Substring
                    // throws, and the exception ends up in ParseException.
                    _amount = _micrReversed.Substring(1, end - 1);
                    _amountMap.Add(end);
                }
                else
                {
                    _amount = _micrReversed.Substring(0, _amountMap[0]);
                }
            }
            else
            {
                _amount = string.Empty;
            }
            _amount = ReverseString(_amount);
        }

        private void ParseOnUs()
        {
            if (_amountMap.Count > 0)
            {
                // On-us runs from the amount's left end, or else the first on-us symbol, up to
                // the right routing ':'. This needs at least one ':' in the line.
                _onUs = _micrReversed.Substring(_amountMap[_amountMap.Count - 1] + 1, (_routingMap[0] - _amountMap[_amountMap.Count - 1] - 1));
            }
            else
            {
                // Without an amount, on-us starts just left of the rightmost on-us symbol, so in
                // ':111: 22<0101' it is '22' and '0101' is left out. With no such symbol, this
                // indexing throws.
                _onUs = _micrReversed.Substring(_onUsMap[0] + 1, (_routingMap[0] - _onUsMap[0] - 1));
            }
            _onUs = ReverseString(_onUs);
        }

        private void ParseRouting()
        {
            // Filled only when there are exactly two ':' symbols; in ':111: 22<0101', positions 8
            // and 12 enclose '111'.
            if (_routingMap.Count == 2)
            {
                _routing = _micrReversed.Substring(_routingMap[0] + 1, (_routingMap[1] - _routingMap[0] - 1));
            }
            else
            {
                _routing = string.Empty;
            }
            _routing = ReverseString(_routing);
        }

        /// <summary>
        /// Two aux symbols bracket the field, while a single one takes the text between it and the
        /// left routing ':', which needs a second ':' to exist. None or more than two symbols give
        /// an empty value.
        /// </summary>
        private void ParseAuxOnUs()
        {
            if (_auxOnUsMap.Count == 0)
            {
                _auxOnUs = string.Empty;
            }
            else if (_auxOnUsMap.Count == 2)
            {
                _auxOnUs = _micrReversed.Substring(_auxOnUsMap[0] + 1, (_auxOnUsMap[1] - _auxOnUsMap[0] - 1));
            }
            else if (_auxOnUsMap.Count == 1)
            {
                _auxOnUs = _micrReversed.Substring(_routingMap[1] + 1, (_auxOnUsMap[0] - _routingMap[1] - 1));
            }
            else
            {
                _auxOnUs = string.Empty;
            }
            _auxOnUs = ReverseString(_auxOnUs);
        }

        /// <summary>
        /// With a bracketed aux on-us, the code is the first non-space character among at most two
        /// characters just left of the left routing ':'. With one aux symbol, a spaced aux on-us is
        /// split into aux on-us and code; otherwise the code stays unset and reads as empty.
        /// </summary>
        private void ParseExternalProcessingCode()
        {
            if (_auxOnUsMap.Count == 2)
            {
                var start = _routingMap[1];
                var end = _auxOnUsMap[0];
                var count = 0;
                for (int i = start + 1; i < end; i++)
                {
                    count++;
                    if (count > 2)
                    {
                        break;
                    }
                    if (_micrReversed[i] != ' ')
                    {
                        _externalProcessingCode = _micrReversed[i].ToString();
                        return;
                    }
                }
            }
            else if (_auxOnUsMap.Count == 1)
            {
                if (_auxOnUs.Contains(' '))
                {
                    // ReverseString has already trimmed _auxOnUs, so a space found here is
                    // interior and at least two parts exist; aux on-us '1234 5' becomes '1234'
                    // with code '5'.
                    string[] parts = _auxOnUs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    _auxOnUs = parts[0];
                    _externalProcessingCode = parts[1];
                }
            }
        }

        /// <summary>
        /// Picks, from the first two '&lt;'-separated on-us parts, the one that alone contains '=',
        /// or else the longer one; equal lengths leave the account unset. The pick is then split on
        /// '=' and '&lt;', and up to three pieces are joined, skipping any piece equal to the
        /// serial, so on-us '12=345&lt;0101' gives '12345'.
        /// </summary>
        private void ParseAccountNumber()
        {
            string[] onusParts = _onUs.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);
            int count = onusParts.Length;
            // An empty on-us splits into no parts, so this index throws and the account stays
            // unset.
            string s1 = onusParts[0].Trim();
            string s2 = (count > 1) ? onusParts[1].Trim() : null;
            string s3 = (count > 2) ? onusParts[2].Trim() : null;

            if (count == 1)
            {
                _accountNumber = s1;
            }
            else if (count > 1)
            {
                if (s1.Contains('=') && !s2.Contains('='))
                {
                    _accountNumber = s1;
                }
                else if (s2.Contains('=') && !s1.Contains('='))
                {
                    _accountNumber = s2;
                }
                else if (s1.Length > s2.Length)
                {
                    _accountNumber = s1;
                }
                else if (s2.Length > s1.Length)
                {
                    _accountNumber = s2;
                }
            }

            if (_accountNumber != null)
            {
                string[] accts = _accountNumber.Split(new[] { '=', '<' }, StringSplitOptions.RemoveEmptyEntries);
                int numParts = accts.Length;
                string a1 = accts[0].Trim();
                string a2 = (numParts > 1) ? accts[1].Trim() : string.Empty;
                string a3 = (numParts > 2) ? accts[2].Trim() : null;

                _accountNumber = (a1 == _serial) ? string.Empty : a1;
                _accountNumber = _accountNumber + ((a2 == _serial) ? string.Empty : a2);
                _accountNumber = _accountNumber + ((a3 == _serial) ? string.Empty : a3);
            }
        }
    }
}
