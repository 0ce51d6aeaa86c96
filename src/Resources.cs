/// <summary>
/// Declares every user-visible string the updater shows, and ResourceIR supplies them as Persian
/// text for the right-to-left form. LocalVersion, ServerVersion, VersionAvailable and
/// ErrorDownloadingVersion are composite format strings whose single {0} slot MainForm fills with
/// string.Format; the other strings are shown as they are.
/// </summary>
internal abstract class Resource
{
    public abstract string AppTitle { get; }
    public abstract string LocalVersion { get; }
    public abstract string ServerVersion { get; }
    public abstract string DownloadAndUpdate { get; }
    public abstract string Downloading { get; }
    public abstract string Extracting { get; }
    public abstract string ExtractionComplete { get; }
    public abstract string MyMarketRunning { get; }
    public abstract string CloseMyMarketMessage { get; }
    public abstract string UpdateCancelled { get; }
    public abstract string NoUpdateAvailable { get; }
    public abstract string DownloadingVersionInfo { get; }
    public abstract string VersionAvailable { get; }
    public abstract string ErrorDownloadingVersion { get; }
}

/// <summary>
/// The only implementation; MainForm constructs it directly in a field initializer, so another
/// language needs another subclass and a change to that initializer.
/// </summary>
internal class ResourceIR : Resource
{
    public override string AppTitle => "به‌روزرسانی مای‌مارکت";
    public override string LocalVersion => "نسخه فعلی : {0}";
    public override string ServerVersion => "نسخه جدید : {0}";
    public override string DownloadAndUpdate => "دانلود و به‌روزرسانی";
    public override string Downloading => "در حال دانلود...";
    public override string Extracting => "در حال استخراج فایل‌ها...";
    public override string ExtractionComplete => "به‌روزرسانی با موفقیت انجام شد!";
    public override string MyMarketRunning => "مای‌مارکت در حال اجراست";
    public override string CloseMyMarketMessage => "لطفاً قبل از به‌روزرسانی، مای‌مارکت را ببندید. " ;
    public override string UpdateCancelled => "به‌روزرسانی لغو شد.";
    public override string NoUpdateAvailable => "نسخه جدیدی موجود نیست";
    public override string DownloadingVersionInfo => "در حال دریافت اطلاعات نسخه...";
    public override string VersionAvailable => "نسخه {0} موجود است";
    public override string ErrorDownloadingVersion => "خطا در دانلود نسخه: {0}";
}
