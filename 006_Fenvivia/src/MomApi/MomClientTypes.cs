using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MomApi;

namespace MomApi
{
    /// <summary>
    /// Cdecl native callbacks. The delegate instances must stay referenced while native code holds
    /// them, or the garbage collector may free them.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnConnectNotifyDelegate(System.IntPtr pdata, TMsCliHandle hdl, TMsCliResultCode rCode, string reason);
    public delegate void OnConnectNotifyEvent(MomClient sender, TMsCliResultCode rCode, string reason);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnPublisherRegDelegate(System.IntPtr pdata, TMsCliHandle hdl, TMsCliResultCode rCode, ref TMsCliDestPub destPub);
    public delegate void OnPublisherRegEvent(MomClient sender, TMsCliResultCode rCode, TMsCliDestPub destPub);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnSubscribeRegDelegate(System.IntPtr pdata, TMsCliHandle hdl, TMsCliResultCode rCode, ref TMsCliDestSub destSub);
    public delegate void OnSubscribeRegEvent(MomClient sender, TMsCliResultCode rCode, TMsCliDestSub destSub);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnMessageDelegate(System.IntPtr pdata, TMsCliHandle hdl, ref TMsCliMessage msg);
    public delegate void OnMessageEvent(MomClient sender, ref TMsCliMessage msg);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnMessageAckDelegate(System.IntPtr pdata, TMsCliHandle hdl, TMsCliResultCode rCode, ref TMsCliDestPub destPub, string messageID);
    public delegate void OnMessageAckEvent(MomClient sender, TMsCliResultCode rCode, TMsCliDestPub destPub, string messageID);

    /// <summary>
    /// The order of these fields is the order of the native callback table, so do not reorder them.
    /// </summary>
    internal struct CMomClientCallbacks
    {
        public OnConnectNotifyDelegate OnConnectNotify;
        public OnPublisherRegDelegate OnPublisherReg;
        public OnSubscribeRegDelegate OnSubscribeReg;
        public OnMessageDelegate OnMessage;
        public OnMessageAckDelegate OnMessageAck;
    }

    /// <summary>
    /// 訊息處理等級
    /// </summary>
    public enum TMsCliAckLevel
    {
        /// <summary>
        /// 不必有確認, 發送完成就直接通知
        /// </summary>
        NoAck,
        /// <summary>
        /// Server 收到後即回覆通知
        /// </summary>
        Stored,
        /// <summary>
        /// 轉送完成就通知, 便可識別目的地是否存在, 以及轉送完成的時間
        /// </summary>
        Forwarding,
        /// <summary>
        /// 程式處理成功或失敗後都會通知
        ///   必須等到另一端 Subscriber 處理完成或失敗才會通知, 
        ///   用此方法較可確定另一端是否有接收到訊息
        /// </summary>
        Processed,
        /// <summary>
        /// 訂閱者的連線中斷時才通知
        /// </summary>
        PubAtConnBreak
    }


    /// <summary>
    /// MsBus.Net 的成功/失敗結果碼
    /// </summary>
    public enum TMsCliResultCode
    {
        #region 系統
        /// <summary>
        /// API 尚未準備好 (通知後, API 又從忙碌變回空閒)
        /// </summary>
        SysNotReady = -1,
        #endregion 系統

        #region 連線
        /// <summary>
        /// 與 MsBus 連線成功
        /// </summary>
        Connected = 0,
        /// <summary>
        /// 與 MsBus 連線動作失敗
        /// </summary>
        ConnFail = 1,
        /// <summary>
        /// 使用者驗證失敗
        /// </summary>
        AuthFail = 2,
        /// <summary>
        /// Connected_End=999, 設定連線結果用的用的結束範圍
        /// </summary>
        Connected_End = 999,

        /// <summary>
        /// 連線中斷 (這一個通知可能導致 Desctuct)
        /// </summary>
        Disconnected = 1000,
        /// <summary>
        /// 自行登出與 MsBus 的連線 (connHandle 無效, 不可再使用)
        /// </summary>
        Signout = 1001,
        /// <summary>
        /// Disconnected_End=1999, 設定斷線結果用的用的結束範圍
        /// </summary>
        Disconnected_End = 1999,

        #endregion  連線

        #region 訂閱
        // 以下處理解訂閱或恢復訂閱的動作

        /// <summary>
        /// Subscribe=2000, 訂閱/解訂閱處理的起始值
        /// </summary>
        Subscribe = 2000,
        /// <summary>
        /// SubReady=2000, 訂閱動作成功
        /// </summary>
        SubReady = 2000,
        /// <summary>
        /// SubWorking=2001, 進行恢復訂閱(暫時沒有用到)
        /// </summary>
        SubWorking = 2001,
        /// <summary>
        /// SubDeny=2100, 位址不合法或沒有訂閱權限
        /// </summary>
        SubDeny = 2100,
        /// <summary>
        /// 訂閱名稱錯誤
        /// </summary>
        SubInvalidName = 2101,
        /// <summary>
        /// 訂閱模式錯誤
        /// </summary>
        SubInvalidType = 2102,
        /// <summary>
        /// 無法建立訂閱目的端(目的端已訂閱, 類型錯誤)
        /// </summary>
        SubCannotCreateDest = 2103,
        /// <summary>
        /// 目的端尚未建立
        /// </summary>
        SubDestNotCreated = 2104,
        /// <summary>
        /// 訂閱目的端已被使用, 無法建立連結
        /// </summary>
        SubDurableUsing = 2110,
        /// <summary>
        /// SubEnd=2998, 恢復訂閱完成(暫時沒有用到)
        /// </summary>
        SubRecoverEnd = 2998,
        /// <summary>
        /// Subscribe_End=2999, 設定訂閱結果用的結束範圍(2000-2999)
        /// </summary>
        Subscribe_End = 2999,

        #endregion 訂閱

        #region 發佈
        // 以下處理註冊發布目的端的動作
        /// <summary>
        /// Publish=3000, 註冊發布目的端動作的起始值
        /// </summary>
        Publish = 3000,
        /// <summary>
        /// PubReady=3000, 註冊發布目的端成功
        /// </summary>
        PubReady = 3000,
        /// <summary>
        /// PubWorking=3001, 與訂閱目的端進行連線中
        /// </summary>
        PubWorking = 3001,
        /// <summary>
        /// PubDeny=3100, 註冊發布目的端被拒絕 (無發送權限 或 MsBus Server 的組態設定所致)
        /// </summary>
        PubDeny = 3100,
        /// <summary>
        /// 註冊發布目的端的名稱錯誤
        /// </summary>
        PubInvalidName = 3101,
        /// <summary>
        /// 註冊發布目的端的類型錯誤
        /// </summary>
        PubInvalidType = 3102,
        /// <summary>
        /// 無法建立發布目的端(發佈目的端已建立,類型錯誤)
        /// </summary>
        PubCannotCreateDest = 3103,
        /// <summary>
        /// 發布目的端尚未建立
        /// </summary>
        PubDestNotCreated = 3104,
        /// <summary>
        /// PubEnd=3999, 設定註冊發布目的端成功或失敗的結束範圍(3000-3999)
        /// </summary>
        Publish_End = 3999,

        #endregion 發佈

        #region 送出訊息

        /// <summary>
        /// SendMessage=4000, 送出訊息處理時的起始值
        /// </summary>
        SendMessage = 4000,
        /// <summary>
        /// MessageSending=4001, 開始送出訊息
        /// </summary>
        MessageSending = 4001,
        /// <summary>
        /// MessageReceiving=4099, 訊息送達 MsBus Server 中
        /// </summary>
        MessageReceiving = 4099,
        /// <summary>
        /// MessageReceived=4100, 訊息已送達 MsBus Server
        /// </summary>
        MessageReceived = 4100,
        /// <summary>
        /// MessageStored=4101, 訊息已完成儲存 (必須啓動訊息庫的機制)
        /// </summary>
        MessageStored = 4101,
        /// <summary>
        /// MessageForward=4102, 訊息完成轉發
        /// </summary>
        MessageForward = 4102,
        /// <summary>
        /// MessageProcessed=4103, API 收到接收端的程式處理完成回覆訊息
        /// </summary>
        MessageProcessed = 4103,

        /// <summary>
        /// MessageErr=4400, 訊息錯誤的起始值
        /// </summary>
        MessageErr = 4400,
        /// <summary>
        /// MessageDupID=4401, 訊息 ID 重複錯誤
        /// </summary>
        MessageDupID = 4401,
        /// <summary>
        /// MessageStoreErr=4402, 訊息儲存失敗
        /// </summary>
        MessageStoreErr = 4402,
        /// <summary>
        /// MessageForwardBreak=4403, 訊息轉發失敗
        /// </summary>
        MessageForwardBreak = 4403,
        /// <summary>
        /// MessageExpiredTTL=4404, 超過生命週期, 不進行轉發
        /// </summary>
        MessageExpiredTTL = 4404,
        /// <summary>
        /// MessageDupReceived=4405, 訊息重複收到
        /// </summary>
        MessageDupReceived = 4405,

        /// <summary>
        /// MessageReject=4500, 訊息拒絕的起始值
        /// </summary>
        MessageReject = 4500,
        /// <summary>
        /// 發佈的訊息被拒絕處理
        /// </summary>
        MessageDenySubDest = 4501,
        /// <summary>
        /// 訊息重複達到最大次數（MaxRedeliverCount之值)
        /// </summary>
        MessageMaxCountOver = 4502,

        /// <summary>
        /// SendMessage_End=4999, 設定發送訊息處理結果時的結束範圍(4000-4999)
        /// </summary>
        SendMessage_End = 4999,

        #endregion 送出訊息
    }

    /// <summary>
    /// 訊息拋轉傳遞模式
    /// </summary>
    public enum TMsCliDeliveryMode
    {
        /// <summary>
        /// 不保留訊息在伺服器上（快送訊息）
        /// </summary>
        NonPersistent,
        /// <summary>
        /// 保存 TTL 時間長度的訊息在伺服器上, 超過時間就捨棄 (保存訊息)
        /// </summary>
        Persistent,
        /// <summary>
        /// 保留訊息在伺服器上, 但超過時間時其訊息壓縮儲存 (保存也保證訊息送達)
        /// </summary>
        Default,
        /// <summary>
        /// 刪除訂閱目的端
        /// </summary>
        DeleteSubDest,
    }

    /// <summary>
    /// 傳送訊息的目的端類型
    /// </summary>
    public enum TMsCliDestinationType
    {
        /// <summary>
        /// 任意解釋是一般 PUB/SUB 或 送收佇列
        /// </summary>
        Dontcare = 0,
        /// <summary>
        /// 發佈/訂閱主題
        /// </summary>
        Topic = 1,
        /// <summary>
        /// 送收 Queue
        /// </summary>
        Queue = 2,
        /// <summary>
        /// 暫存最新資料用的 Topic destination
        /// </summary>
        TopicOnlyLast = 3,
        /// <summary>
        /// 暫存最新資料用的歷史資料 Topic destination
        /// </summary>
        TopicKeepAll = 4,

        /// <summary>
        /// 目的端類型的個數(非目的端類型)
        /// </summary>
        Count_ = 5,
        /// <summary>
        /// 除二進位最後, 可解釋出目的端類型資料 ((long)DestinationType &amp; DestMask)
        /// </summary>
        DestMask = 0x0F,
        /// <summary>
        /// 目的端類型, 除 DestMask 之外, 其他的設定情形 ((long)DestinationType &amp; FlagMask)
        /// </summary>
        FlagMask = 0xF0,
        /// <summary>
        /// 旗標：是否強制解釋是在 MsBus Server 動態建立的目的端
        /// </summary>
        CreatedOrFail = 0x80,
    };


    /// <summary>
    /// Sequential layout so the struct passes by ref to native code as just the handle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct TMsCliDestPub
    {
        private System.IntPtr Handle_;
    }
}
