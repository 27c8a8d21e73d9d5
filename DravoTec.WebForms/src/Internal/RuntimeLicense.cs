/*
 * Represents a component license whose key LicenseHelper turns into a Base64 payload of binary
 * fields, each present only when its bit in stateFlags is set. The key can come from a
 * constructor, from SetLicenseKey or from a stream via LoadFromStream, and each of these calls
 * ValidateLicense. ValidateLicense reads the fields in a fixed order and may check the host
 * through SystemInfoCollector. It then pulls caller values from the extra string and calls
 * ResolveStatus, which settles trial, subscription and kind status. Two flag sets carry the
 * outcome: stateFlags records what the payload declared, and featureFlags is cleared to zero only
 * on ResolveStatus's passing path.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;

namespace DravoTec.WebForms.Internal {
  internal sealed class RuntimeLicense : License, ILicense {
    internal const string embeddedToken = "a1878e2052c08dce";
    /// <summary>
    /// ResolveStatus applies the trial window only when both bits of this mask are present, not
    /// just one.
    /// </summary>
    private const ElementFlags TrialFlags = (ElementFlags)0x5;
    private const ElementFlags PendingFlag = (ElementFlags)0x02000000;
    private const ElementFlags KindAllowedFlag = (ElementFlags)0x10000000;
    private const ElementFlags InvalidFlag = (ElementFlags)0x20000000;
    /// <summary>
    /// Added when the host cannot be confirmed but Option20 lets validation go on instead of
    /// failing.
    /// </summary>
    private const ElementFlags UnverifiedHostFlags = (ElementFlags)0x20100000;
    /// <summary>
    /// Process-wide switch read and written only through IsLicensed and SetLicensed.
    /// </summary>
    private static bool licensed;
    private Type componentType;
    private string licenseKey;
    /// <summary>
    /// Which optional fields the decoded payload contains, plus status bits added during
    /// validation.
    /// </summary>
    private ElementFlags stateFlags;
    /// <summary>
    /// Validation outcome; ResolveStatus and the early returns in ValidateLicense overwrite it with
    /// a single bit or zero.
    /// </summary>
    private ElementFlags featureFlags;
    private DateTime issueDate;
    private int serialNumber;
    private int trialDays;
    private int subscriptionDays;
    private char editionCode;
    private char variantCode;
    private string message;
    private ItemKind kind;
    private string licensedMessage;
    private string expiredMessage;
    /// <summary>
    /// Static, so once any instance matches the host, later instances in the process skip the host
    /// comparison.
    /// </summary>
    private static bool hostMatched;
    /// <summary>
    /// Used as the prefix and multiplier source of the serial built by ComputeSerial.
    /// </summary>
    private string serialSeed;
    /// <summary>
    /// Semicolon-separated name=value pairs read by GetExtraField.
    /// </summary>
    private string extra;
    private string hostKey;
    /// <summary>
    /// Static, so the every-fifth-call rhythm of IsSampleTick counts calls across all instances.
    /// </summary>
    private static int sampleCounter;
    private string caller;
    private string callerApp;

    /// <summary>
    /// The chained constructor's defaults are applied first, then any extra flags are ORed in
    /// before validation runs without a license file.
    /// </summary>
    public RuntimeLicense(Type type, string key, bool checkHost, ElementFlags flags) : this(type) {
      licenseKey = key;
      if (flags != 0) {
        featureFlags |= flags;
      }
      ValidateLicense(checkHost, null);
    }

    public RuntimeLicense(Type type) {
      componentType = type;
      featureFlags = ElementFlags.Option23;
      trialDays = 30;
      editionCode = 'T';
      variantCode = 'T';
      kind = ItemKind.Fourth;
    }

    /// <summary>
    /// Lines up to the first empty line are skipped as a header, and everything after it becomes
    /// the key. If the stream ends or a read throws before an empty line, the key is left
    /// unchanged. Closing the reader also closes the stream.
    /// </summary>
    public void LoadFromStream(Stream stream) {
      StreamReader reader = new StreamReader(stream);
      bool failed = true;
      while (true) {
        string line;
        try {
          line = reader.ReadLine();
        } catch {
          break;
        }
        if (line == null) {
          break;
        }
        if (line.Length == 0) {
          failed = false;
          break;
        }
      }
      if (!failed) {
        SetLicenseKey(reader.ReadToEnd());
      }
      reader.Close();
    }

    public void SetLicenseKey(string key) {
      licenseKey = key;
      ValidateLicense(false, null);
    }

    public override string LicenseKey {
      get {
        return licenseKey;
      }
    }

    public override void Dispose() {
    }

    /// <summary>
    /// Every early return leaves the fields read so far in place and skips ResolveStatus, so the
    /// caller values stay null.
    /// </summary>
    internal void ValidateLicense(bool checkHost, string licenseFile) {
      hostKey = null;
      caller = null;
      callerApp = null;
      stateFlags |= ElementFlags.Option23;
      featureFlags |= ElementFlags.Option24;
      if (licenseKey == null) {
        return;
      }
      bool extendedTrial = false;
      string encoded;
      if (licenseFile != null) {
        if (!LicenseHelper.VerifyLicenseFile(licenseFile, licenseKey, out encoded, ref featureFlags)) {
          return;
        }
      } else {
        if (!LicenseHelper.ValidateLicense(componentType, licenseKey, out encoded, out extendedTrial, ref featureFlags)) {
          return;
        }
      }
      // The reads below must stay in the same order as the payload's fields; reading one out of
      // turn shifts every later field.
      byte[] buffer;
      try {
        buffer = Convert.FromBase64String(encoded);
      } catch {
        return;
      }
      MemoryStream stream = new MemoryStream(buffer, false);
      BinaryReader reader = new BinaryReader(stream);
      reader.ReadInt32();
      // With Option22, a versioned header follows. Its second flag word replaces the first one,
      // merged with the flags held before decoding.
      ElementFlags savedFlags = stateFlags;
      stateFlags |= (ElementFlags)reader.ReadInt32();
      if ((stateFlags & ElementFlags.Option22) != 0) {
        reader.ReadDouble();
        reader.ReadInt32();
        reader.ReadString();
        int version = reader.ReadInt32();
        if (version > 1) {
          featureFlags = ElementFlags.Option22;
          return;
        }
        stateFlags = savedFlags | (ElementFlags)reader.ReadInt32();
      }
      if ((stateFlags & ElementFlags.Option21) != 0) {
        featureFlags = (ElementFlags)reader.ReadInt32();
        return;
      }
      if ((stateFlags & ElementFlags.Option1) != 0) {
        issueDate = DrawingHelper.FromOADateValue(reader.ReadDouble());
      }
      if ((stateFlags & ElementFlags.Option2) != 0) {
        serialNumber = reader.ReadInt32();
      }
      // Absence of the field means no trial, so trialDays drops from the constructor's 30 to zero.
      if ((stateFlags & ElementFlags.Option3) != 0) {
        trialDays = reader.ReadInt32();
      } else {
        trialDays = 0;
      }
      if ((stateFlags & ElementFlags.Option4) != 0) {
        reader.ReadInt32();
      }
      if ((stateFlags & ElementFlags.Option5) != 0) {
        serialSeed = reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option6) != 0) {
        reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option7) != 0) {
        extra = reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option10) != 0) {
        reader.ReadInt32();
      }
      if ((stateFlags & ElementFlags.Option9) != 0) {
        string edition = reader.ReadString();
        if (edition != null && edition.Length > 0) {
          editionCode = edition[0];
        }
      }
      if ((stateFlags & ElementFlags.Option11) != 0) {
        subscriptionDays = reader.ReadInt32();
      } else {
        subscriptionDays = 0;
      }
      if ((stateFlags & ElementFlags.Option18) != 0) {
        reader.ReadString();
        reader.ReadInt32();
      }
      if ((stateFlags & ElementFlags.Option8) != 0) {
        reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option13) != 0) {
        string variant = reader.ReadString();
        if (variant != null && variant.Length > 0) {
          variantCode = variant[0];
        }
      }
      if ((stateFlags & ElementFlags.Option12) != 0) {
        hostKey = reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option14) != 0) {
        reader.ReadString();
      }
      // Defaults to First when the payload carries no kind.
      if ((stateFlags & ElementFlags.Option15) != 0) {
        kind = (ItemKind)reader.ReadInt32();
      } else {
        kind = ItemKind.First;
      }
      if ((stateFlags & ElementFlags.Option16) != 0) {
        licensedMessage = reader.ReadString();
      }
      if ((stateFlags & ElementFlags.Option17) != 0) {
        expiredMessage = reader.ReadString();
      }
      // An extended trial forces a 60-day window and sets both trial bits, so ResolveStatus will
      // apply it.
      if (extendedTrial) {
        trialDays = 60;
        stateFlags |= TrialFlags;
      }
      featureFlags = 0;
      stateFlags |= PendingFlag | KindAllowedFlag;
      reader.Close();
      stream.Close();

      // Option20 in the payload requests a host check even when the caller did not. A mismatch is
      // fatal only if the caller asked for the check or Option20 is absent; otherwise the license
      // continues marked as unverified.
      bool verifyHost = checkHost || (stateFlags & ElementFlags.Option20) != 0;
      if (verifyHost && hostKey != null) {
        if (!hostMatched) {
          if (SystemInfoCollector.MatchesLicenseKey(stateFlags, hostKey, ref featureFlags)) {
            hostMatched = true;
          } else if ((stateFlags & ElementFlags.Option20) == 0 || checkHost) {
            featureFlags |= ElementFlags.Option12;
            return;
          } else {
            stateFlags |= UnverifiedHostFlags;
            hostMatched = true;
          }
        }
      } else if ((stateFlags & ElementFlags.Option20) != 0 && hostKey == null) {
        stateFlags |= UnverifiedHostFlags;
      }

      caller = GetExtraField("caller");
      callerApp = GetExtraField("callerApp");
      ResolveStatus();
    }

    /// <summary>
    /// Runs only when stateFlags already carries Option24. If expired, the expired message replaces
    /// the licensed one. The kind must share a bit with Third when expired or Second otherwise, or
    /// KindAllowedFlag is removed.
    /// </summary>
    internal void ResolveStatus() {
      if ((stateFlags & ElementFlags.Option24) == 0) {
        return;
      }
      stateFlags &= ~PendingFlag;
      bool expired = IsSubscriptionExpired();
      if ((stateFlags & ElementFlags.Option16) != 0) {
        message = licensedMessage;
      }
      if (expired) {
        message = expiredMessage;
      }
      ItemKind allowedKind = expired ? ItemKind.Third : ItemKind.Second;
      if ((kind & allowedKind) == 0) {
        stateFlags &= ~KindAllowedFlag;
      }
      if ((stateFlags & TrialFlags) == TrialFlags && !IsWithinDays(trialDays)) {
        featureFlags = ElementFlags.Option1;
        return;
      }
      if ((stateFlags & ElementFlags.Option27) != 0) {
        featureFlags = ElementFlags.Option27;
        return;
      }
      stateFlags |= ElementFlags.Option24;
      featureFlags = 0;
    }

    /// <summary>
    /// The window is inclusive at both ends, and a time before issueDate fails. For example, with
    /// days = 30, a license issued ten days ago passes, while one issued 31 days ago fails.
    /// </summary>
    internal bool IsWithinDays(int days) {
      DateTime now = DateTime.Now;
      return now >= issueDate && now <= issueDate.AddDays(days);
    }

    /// <summary>
    /// Zero or a negative count means no subscription term, so it never expires.
    /// </summary>
    internal bool IsSubscriptionExpired() {
      if (subscriptionDays <= 0) {
        return false;
      }
      return !IsWithinDays(subscriptionDays);
    }

    /// <summary>
    /// For extra = "caller=abc;callerApp=xyz" and name "caller", the match is at 0 and the ';' is
    /// at 10. The start moves to 7, giving "abc". For "callerApp", the start is 21 and no ';'
    /// follows, so the end is the length 24, giving "xyz".
    /// </summary>
    internal string GetExtraField(string name) {
      int startIndex = extra != null ?
        extra.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", new object[] { name })) : -1;
      if (startIndex == -1) {
        return null;
      }
      int endIndex = extra.IndexOf(';', startIndex);
      if (endIndex == -1) {
        endIndex = extra.Length;
      }
      startIndex += name.Length + 1;
      return extra.Substring(startIndex, endIndex - startIndex);
    }

    /// <summary>
    /// Returns true without looking at the request when always is false and Option20 is absent.
    /// Without an HttpContext, such as off a request thread, it returns false.
    /// </summary>
    internal bool IsLocalAccess(bool always) {
      if (subscriptionDays == -1) {
        return false;
      }
      if (!always && (stateFlags & ElementFlags.Option20) == 0) {
        return true;
      }
      if ((stateFlags & ElementFlags.Option27) != 0) {
        return false;
      }
      HttpContext current = HttpContext.Current;
      HttpRequest request = current != null ? current.Request : null;
      if (request == null) {
        return false;
      }
      return request.IsLocal;
    }

    /// <summary>
    /// Shallow copy: the new instance gets the same field values, and static fields stay shared
    /// anyway.
    /// </summary>
    internal RuntimeLicense Clone() {
      return (RuntimeLicense)MemberwiseClone();
    }

    /// <summary>
    /// The invalid path marks the chosen instance, so copy decides whether this instance is
    /// altered.
    /// </summary>
    internal RuntimeLicense CreateVariant(bool copy, bool invalid) {
      RuntimeLicense result = copy ? Clone() : this;
      if (invalid) {
        result.MarkInvalid();
        return result;
      }
      stateFlags |= ElementFlags.Option20;
      return result;
    }

    /// <summary>
    /// True after MarkInvalid, or after ResolveStatus ended on the Option27 branch.
    /// </summary>
    internal bool IsInvalid() {
      return (featureFlags & ElementFlags.Option27) != 0;
    }

    internal bool IsSampleTick() {
      sampleCounter++;
      return (sampleCounter % 5) == 0;
    }

    internal void MarkInvalid() {
      stateFlags |= ElementFlags.Option27;
      featureFlags |= ElementFlags.Option27;
    }

    internal void ClearInvalid() {
      stateFlags &= ~InvalidFlag;
      featureFlags &= ~InvalidFlag;
    }

    internal ElementFlags GetFeatureFlags() {
      return featureFlags;
    }

    internal void SetFeatureFlags(ElementFlags value) {
      featureFlags = value;
    }

    internal ElementFlags GetStateFlags() {
      return stateFlags;
    }

    internal void SetStateFlags(ElementFlags value) {
      stateFlags = value;
    }

    internal static bool IsLicensed() {
      return licensed;
    }

    internal static void SetLicensed(bool value) {
      licensed = value;
    }

    /// <summary>
    /// l and n bracket a render the chart makes of itself (the watermark snapshot): the license
    /// is held for that time, so no other thread changes its state in between.
    /// </summary>
    internal void l() {
      System.Threading.Monitor.Enter(this);
    }

    /// <summary>
    /// Must be called on the thread that called l. Monitor.Exit throws SynchronizationLockException
    /// when the calling thread does not hold the lock.
    /// </summary>
    internal void n() {
      System.Threading.Monitor.Exit(this);
    }

    internal void ClearLicenseKey() {
      licenseKey = null;
    }

    internal char GetEditionCode() {
      return editionCode;
    }

    internal char GetVariantCode() {
      return variantCode;
    }

    string ILicense.Extra {
      get {
        return extra;
      }
    }

    /// <summary>
    /// A decoded license lacking the trial field has zero trial days, so it reports false here.
    /// </summary>
    bool ILicense.Trial {
      get {
        return trialDays != 0;
      }
    }

    /// <summary>
    /// Measured against the trial window, not subscriptionDays.
    /// </summary>
    bool ILicense.Expired {
      get {
        return !IsWithinDays(trialDays);
      }
    }

    string ILicense.Serial {
      get {
        return ComputeSerial();
      }
    }

    string ILicense.Message {
      get {
        return message;
      }
    }

    /// <summary>
    /// The cast truncates toward zero before adding one. For example, 2.5 days left gives 3, and
    /// half a day past the end gives 1.
    /// </summary>
    int ILicense.DaysRemaining {
      get {
        DateTime now = DateTime.Now;
        DateTime end = issueDate.AddDays(trialDays);
        return ((int)(end - now).TotalDays) + 1;
      }
    }

    /// <summary>
    /// With serialNumber 42 and serialSeed "AB", the digits are "000042". The checksum is
    /// 42*13*27*17 = 250614, times 65 and 66 = 1075134060. Position p pairs digit p with check
    /// digit 5-p, giving "AB030105074021". The int and uint products wrap in the default unchecked
    /// context.
    /// </summary>
    internal string ComputeSerial() {
      CultureInfo invariantCulture = CultureInfo.InvariantCulture;
      string serialDigits = serialNumber.ToString(invariantCulture).PadLeft(6, '0');
      uint checksum = (uint)(serialNumber * 13 * 27 * 17);
      byte[] seedBytes = new ASCIIEncoding().GetBytes(serialSeed);
      for (int index = 0; index < seedBytes.Length && seedBytes[index] != 0; index++) {
        checksum *= seedBytes[index];
      }
      string checkDigits = checksum.ToString(invariantCulture).PadLeft(6, '0');
      string serial = serialSeed;
      for (int position = 0; position < 6; position++) {
        serial += serialDigits.Substring(position, 1);
        serial += checkDigits.Substring(5 - position, 1);
      }
      return serial;
    }

    /// <summary>
    /// A non-empty callerApp takes priority and ends the check whether it matches or not. Only when
    /// it is empty is caller compared. Either mismatch adds Option41 to featureFlags.
    /// </summary>
    internal void VerifyCaller(Type type) {
      if (!DrawingHelper.IsNullOrEmptyString(callerApp)) {
        if (callerApp != LicenseHelper.GetPublicKeyToken(Assembly.GetEntryAssembly())) {
          featureFlags |= ElementFlags.Option41;
        }
        return;
      }
      if (!DrawingHelper.IsNullOrEmptyString(caller)) {
        if (caller != LicenseHelper.GetCallerLicenseKey(type, null)) {
          featureFlags |= ElementFlags.Option41;
        }
      }
    }
  }
}
