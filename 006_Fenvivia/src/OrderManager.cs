/*
 * A form that lists broker-side orders for the account picked in a drop-down, and a subclass that
 * loads stored orders for each account and keeps one order handler per trader ID. When an account
 * record is created, OrderManager loads its orders from the storage path. Each stored order gets
 * an owner built from its owner ID, and a handler is fetched for every trader ID found. The base
 * class then lists the account and subscribes to its new keyed orders. Each order gets one cached
 * row, added to the grid only while its account is selected. For orders the form owns, inventory
 * is booked on arrival, freed on reject or cancel, and fills are added once the connection's query
 * has ended. SaveAll writes every handler and every account's orders to the same path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia
{
    #region --- OrderManagerUI ---

    public class OrderManagerUI : Form, IBrokerOrderOwner
    {
        private System.ComponentModel.IContainer components = null;
        private SplitContainer spCtrl;
        private Label lbAcc;
        private ComboBox cbAcc;
        internal DataGridView dgvOrders;
        private DataGridViewTextBoxColumn colTDayYYYYMMDD;
        private DataGridViewTextBoxColumn colOrdKey;
        private DataGridViewTextBoxColumn colAccRec;
        private DataGridViewTextBoxColumn colSymb;
        private DataGridViewTextBoxColumn colEType;
        private DataGridViewTextBoxColumn colSide;
        private DataGridViewTextBoxColumn colLeavesQty;
        private DataGridViewTextBoxColumn colCumQty;
        private DataGridViewTextBoxColumn colCumAvgPri;
        private DataGridViewTextBoxColumn colSource;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.spCtrl = new SplitContainer();
            this.cbAcc = new ComboBox();
            this.lbAcc = new Label();
            this.dgvOrders = new DataGridView();
            this.colTDayYYYYMMDD = new DataGridViewTextBoxColumn();
            this.colOrdKey = new DataGridViewTextBoxColumn();
            this.colAccRec = new DataGridViewTextBoxColumn();
            this.colSymb = new DataGridViewTextBoxColumn();
            this.colEType = new DataGridViewTextBoxColumn();
            this.colSide = new DataGridViewTextBoxColumn();
            this.colLeavesQty = new DataGridViewTextBoxColumn();
            this.colCumQty = new DataGridViewTextBoxColumn();
            this.colCumAvgPri = new DataGridViewTextBoxColumn();
            this.colSource = new DataGridViewTextBoxColumn();
            this.spCtrl.Panel1.SuspendLayout();
            this.spCtrl.Panel2.SuspendLayout();
            this.spCtrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrders)).BeginInit();
            this.SuspendLayout();
            // 
            // spCtrl
            // 
            this.spCtrl.Dock = DockStyle.Fill;
            this.spCtrl.FixedPanel = FixedPanel.Panel1;
            this.spCtrl.IsSplitterFixed = true;
            this.spCtrl.Location = new System.Drawing.Point(0, 0);
            this.spCtrl.Name = "spCtrl";
            this.spCtrl.Orientation = Orientation.Horizontal;
            this.spCtrl.Panel1.Controls.Add(this.cbAcc);
            this.spCtrl.Panel1.Controls.Add(this.lbAcc);
            this.spCtrl.Panel2.Controls.Add(this.dgvOrders);
            this.spCtrl.Size = new System.Drawing.Size(956, 299);
            this.spCtrl.SplitterDistance = 35;
            this.spCtrl.TabIndex = 0;
            // 
            // cbAcc
            // 
            this.cbAcc.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAcc.FormattingEnabled = true;
            this.cbAcc.Location = new System.Drawing.Point(37, 6);
            this.cbAcc.Name = "cbAcc";
            this.cbAcc.Size = new System.Drawing.Size(234, 20);
            this.cbAcc.TabIndex = 1;
            this.cbAcc.SelectedIndexChanged += new EventHandler(this.cbAcc_SelectedIndexChanged);
            // 
            // lbAcc
            // 
            this.lbAcc.AutoSize = true;
            this.lbAcc.Location = new System.Drawing.Point(9, 9);
            this.lbAcc.Name = "lbAcc";
            this.lbAcc.Size = new System.Drawing.Size(29, 12);
            this.lbAcc.TabIndex = 0;
            this.lbAcc.Text = "帳號";
            // 
            // dgvOrders
            // 
            this.dgvOrders.AllowUserToAddRows = false;
            this.dgvOrders.AllowUserToDeleteRows = false;
            this.dgvOrders.AllowUserToResizeRows = false;
            this.dgvOrders.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOrders.Columns.AddRange(new DataGridViewColumn[] {
                this.colTDayYYYYMMDD,
                this.colOrdKey,
                this.colAccRec,
                this.colSymb,
                this.colEType,
                this.colSide,
                this.colLeavesQty,
                this.colCumQty,
                this.colCumAvgPri,
                this.colSource});
            this.dgvOrders.Dock = DockStyle.Fill;
            this.dgvOrders.Location = new System.Drawing.Point(0, 0);
            this.dgvOrders.Name = "dgvOrders";
            this.dgvOrders.ReadOnly = true;
            this.dgvOrders.RowHeadersVisible = false;
            this.dgvOrders.RowTemplate.Height = 24;
            this.dgvOrders.Size = new System.Drawing.Size(956, 260);
            this.dgvOrders.TabIndex = 0;
            // 
            // colTDayYYYYMMDD
            // 
            this.colTDayYYYYMMDD.Frozen = true;
            this.colTDayYYYYMMDD.HeaderText = "TDay";
            this.colTDayYYYYMMDD.Name = "colTDayYYYYMMDD";
            this.colTDayYYYYMMDD.ReadOnly = true;
            this.colTDayYYYYMMDD.Width = 80;
            // 
            // colOrdKey
            // 
            this.colOrdKey.Frozen = true;
            this.colOrdKey.HeaderText = "委託書號";
            this.colOrdKey.Name = "colOrdKey";
            this.colOrdKey.ReadOnly = true;
            this.colOrdKey.Width = 120;
            // 
            // colAccRec
            // 
            this.colAccRec.Frozen = true;
            this.colAccRec.HeaderText = "帳號";
            this.colAccRec.Name = "colAccRec";
            this.colAccRec.ReadOnly = true;
            this.colAccRec.Width = 200;
            // 
            // colSymb
            // 
            this.colSymb.Frozen = true;
            this.colSymb.HeaderText = "商品";
            this.colSymb.Name = "colSymb";
            this.colSymb.ReadOnly = true;
            // 
            // colEType
            // 
            this.colEType.Frozen = true;
            this.colEType.HeaderText = "進出種類";
            this.colEType.Name = "colEType";
            this.colEType.ReadOnly = true;
            this.colEType.Width = 80;
            // 
            // colSide
            // 
            this.colSide.Frozen = true;
            this.colSide.HeaderText = "買賣別";
            this.colSide.Name = "colSide";
            this.colSide.ReadOnly = true;
            this.colSide.Width = 65;
            // 
            // colLeavesQty
            // 
            this.colLeavesQty.Frozen = true;
            this.colLeavesQty.HeaderText = "剩餘量";
            this.colLeavesQty.Name = "colLeavesQty";
            this.colLeavesQty.ReadOnly = true;
            this.colLeavesQty.Width = 65;
            // 
            // colCumQty
            // 
            this.colCumQty.Frozen = true;
            this.colCumQty.HeaderText = "成交量";
            this.colCumQty.Name = "colCumQty";
            this.colCumQty.ReadOnly = true;
            this.colCumQty.Width = 65;
            // 
            // colCumAvgPri
            // 
            this.colCumAvgPri.HeaderText = "成交均價";
            this.colCumAvgPri.Name = "colCumAvgPri";
            this.colCumAvgPri.ReadOnly = true;
            // 
            // colSource
            // 
            this.colSource.HeaderText = "本機";
            this.colSource.Name = "colSource";
            this.colSource.ReadOnly = true;
            this.colSource.Width = 60;
            // 
            // OrderManagerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(956, 299);
            this.Controls.Add(this.spCtrl);
            this.MinimizeBox = false;
            this.Name = "OrderManagerUI";
            this.Text = "券商端委託書列表";
            this.spCtrl.Panel1.ResumeLayout(false);
            this.spCtrl.Panel1.PerformLayout();
            this.spCtrl.Panel2.ResumeLayout(false);
            this.spCtrl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvOrders)).EndInit();
            this.ResumeLayout(false);
        }

        public OrderManagerUI()
        {
            InitializeComponent();

            // The column indexes go into static fields of BrokerOrderRow, so all rows share them.
            // They must be set after InitializeComponent, because a column that is not yet in the
            // grid has index -1.
            BrokerOrderRow.colidxLeavesQty = colLeavesQty.Index;
            BrokerOrderRow.colidxCumQty = colCumQty.Index;
            BrokerOrderRow.colidxCumAvgPri = colCumAvgPri.Index;
        }

        #region IBrokerOrderOwner Members

        /// <summary>
        /// Returns an empty owner ID. When orders are loaded, an empty ID maps back to this form as
        /// the default owner.
        /// </summary>
        string IBrokerOrderOwner.GetBrokerOrderOwnerID(BrokerOrder border)
        {
            return string.Empty;
        }

        /// <summary>
        /// A rejected order gives back the inventory it had booked in the trading center's
        /// inventory table.
        /// </summary>
        void IBrokerOrderOwner.BrokerOrderReject(BrokerOrder border)
        {
            BaseTradingCenter tradingCenter = border.AccRec.BrokerConnection.TradingCenter;
            border.FreeBooking (tradingCenter.InventoryForm_.InventoryTable);
        }

        void IBrokerOrderOwner.BrokerOrderSubmitted(BrokerOrder border)
        {
        }
        void IBrokerOrderOwner.BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisFilledAmount)
        {
            // Fills that arrive before the connection has finished its query change nothing. Only
            // later fills add matched quantity to inventory.
            if (!border.AccRec.BrokerConnection.IsQueryEnd)
                return;

            BaseTradingCenter tradingCenter = border.AccRec.BrokerConnection.TradingCenter;
            tradingCenter.InventoryForm_.AddMatchQuantity (border, thisFilled);
        }
        /// <summary>
        /// A cancel frees the order's booking in the same way as a reject.
        /// </summary>
        void IBrokerOrderOwner.BrokerOrderCanceled(BrokerOrder border, int thisCanceled)
        {
            BaseTradingCenter tradingCenter = border.AccRec.BrokerConnection.TradingCenter;
            border.FreeBooking (tradingCenter.InventoryForm_.InventoryTable);
        }
        void IBrokerOrderOwner.BrokerOrderMessage(BrokerOrder border, 
            MessageLevel messageLevel, string message)
        {
        }
        void IBrokerOrderOwner.BrokerTDayChanged(BrokerOrder border, int thisWorkingQty)
        {
        }
        void IBrokerOrderOwner.BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri)
        {
        }

        #endregion

        /// <summary>
        /// Books inventory only when the order's original booking quantity is 0, so an order that
        /// already holds a booking is not booked twice.
        /// </summary>
        protected void OnNewOutsideOrder(BrokerOrder bord)
        {
            if (bord.OrigBookingQuantity != 0)
                return;

            BaseTradingCenter tradingCenter = bord.AccRec.BrokerConnection.TradingCenter;
            bord.AllocBooking (tradingCenter.InventoryForm_.InventoryTable);
        }

        /// <summary>
        /// A close started by the user only hides the form. Other close reasons go ahead.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Visible = false;
            }
            base.OnFormClosing (e);
        }

        /// <summary>
        /// Rebuilds the grid from the orders of the newly selected account.
        /// </summary>
        private void cbAcc_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReloadAccOrders(cbAcc.SelectedItem as AccRec);
        }

        /// <summary>
        /// OrderManager overrides this and sets accRec.AccOrders_ before calling it, because the
        /// subscription below reads that field.
        /// </summary>
        protected virtual void OnAccRecCreated(AccRec accRec)
        {
            cbAcc.Items.Add(accRec);
            accRec.AccOrders_.NewKeyedBrokerOrder += new NewKeyedBrokerOrder(AccOrders_NewKeyedBrokerOrder);
        }

        /// <summary>
        /// Reuses bord.Row_ when it is set. The source cell is "Y" for an APOrder owner, "R" for an
        /// InventoryData owner, and empty otherwise. Quantity and average price cells are not
        /// filled here; their indexes are kept in BrokerOrderRow's static fields.
        /// </summary>
        private BrokerOrderRow CreateBrokerOrderRow(BrokerOrder bord)
        {
            if (bord.Row_ != null)
                return bord.Row_;

            BrokerOrderRow row = new BrokerOrderRow(this, bord);
            row.Cells[colTDayYYYYMMDD.Index].Value = bord.TDayYYYYMMDD;
            row.Cells[colOrdKey.Index].Value = bord.OrigOrderKey;
            row.Cells[colAccRec.Index].Value = bord.AccRec;
            row.Cells[colSymb.Index].Value = bord.Symbol;
            row.Cells[colSide.Index].Value = bord.StrOrigBS;
            row.Cells[colEType.Index].Value = Tools.GetDescription(bord.OrigEType);

            if (bord.BrokerOrderOwner is APOrder)
                row.Cells[colSource.Index].Value = "Y";
            else if (bord.BrokerOrderOwner is InventoryData)
                row.Cells[colSource.Index].Value = "R";

            return row;
        }
        /// <summary>
        /// Orders that already have a row are ignored. A new row is shown only when the order's
        /// account is the selected one, compared by reference.
        /// </summary>
        void AccOrders_NewKeyedBrokerOrder(AccOrders sender, BrokerOrder bord)
        {
            if (bord.Row_ != null)
                return;

            BrokerOrderRow row = CreateBrokerOrderRow(bord);

            if (bord.AccRec == cbAcc.SelectedItem)
                dgvOrders.Rows.Add (row);

            // An order owned by this form has no other owner to book inventory for it, so the form
            // books it here.
            if (bord.BrokerOrderOwner == this)
                OnNewOutsideOrder (bord);
        }

        /// <summary>
        /// Clears the grid, then adds a row for every order of every trading day, in the order of
        /// each collection's Values.
        /// </summary>
        private void ReloadAccOrders(AccRec acc)
        {
            dgvOrders.Rows.Clear();
            AccOrders accOrders = acc.AccOrders_;

            int tcount = accOrders.TDayOrders_.Count;
            for (int i = 0; i < tcount; ++i)
            {
                AccOrders.KeyedOrders kord = accOrders.TDayOrders_.Values[i];
                int kcount = kord.Count;
                for (int k = 0; k < kcount; ++k)
                {
                    BrokerOrder bord = kord.Values[k];
                    dgvOrders.Rows.Add(CreateBrokerOrderRow(bord));
                }
            }
        }
    }

    #endregion

    #region --- OrderManager ---

    public class OrderManager : OrderManagerUI
    {
        /// <summary>
        /// Subscribes to the static AccRec.AccRecCreated event, so every account created from now
        /// on goes through the override below. The tradingCenter argument is not stored.
        /// </summary>
        public OrderManager(BaseTradingCenter tradingCenter, string orderStoragePath)
        {
            OrderStoragePath_ = orderStoragePath;
            AccRec.AccRecCreated += new AccRecCreatedHandler(OnAccRecCreated);
        }

        /// <summary>
        /// Saves every per-trader handler, then every account's orders, all under
        /// OrderStoragePath_.
        /// </summary>
        public void SaveAll()
        {
            foreach (var h in APOrderHandlers_.Values)
            {
                h.Save (OrderStoragePath_);
            }
            foreach (AccRec acc in AccRec.AccList)
            {
                acc.AccOrders_.Save(OrderStoragePath_);
            }
        }

        /// <summary>
        /// Owner given to orders loaded from storage. It keeps the raw owner ID and the trader and
        /// order IDs parsed from it. Every callback ignores the event. GetBrokerOrderOwnerID
        /// returns the stored ID, so saving the orders writes the same ID back.
        /// </summary>
        private class TempBrokerOrderOwner : IBrokerOrderOwner
        {
            public string OwnerID_;
            public int    APTraderID_;
            public int    APOrderID_;

            public TempBrokerOrderOwner(string ownerid)
            {
                OwnerID_ = ownerid;
                // The result of TryParse is ignored, so the two IDs hold whatever it leaves in its
                // out values.
                APOrder.TryParseBrokerOrderOwnerID (ownerid, out APTraderID_, out APOrderID_);
            }

            public override string ToString()
            {
                return OwnerID_;
            }

            #region IBrokerOrderOwner Members

            string IBrokerOrderOwner.GetBrokerOrderOwnerID(BrokerOrder border)
            {
                return OwnerID_;
            }
            void IBrokerOrderOwner.BrokerOrderReject(BrokerOrder border)
            {
            }
            void IBrokerOrderOwner.BrokerOrderSubmitted(BrokerOrder border)
            {
            }
            void IBrokerOrderOwner.BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisFilledAmount)
            {
            }
            void IBrokerOrderOwner.BrokerOrderCanceled(BrokerOrder border, int thisCanceled)
            {
            }
            void IBrokerOrderOwner.BrokerOrderMessage(BrokerOrder border, MessageLevel messageLevel, string message)
            {
            }
            void IBrokerOrderOwner.BrokerTDayChanged(BrokerOrder border, int thisWorkingQty)
            {
            }
            void IBrokerOrderOwner.BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri)
            {
            }

            #endregion
        }
        private class TempBrokerOrderOwnerCreater
        {
            IBrokerOrderOwner DefaultOwner_;

            /// <summary>
            /// Set of distinct positive trader IDs found while loading. Only the keys are used;
            /// every value is null.
            /// </summary>
            public System.Collections.Generic.SortedList<int, object> APTraderIDs_
                = new SortedList<int, object>();

            public TempBrokerOrderOwnerCreater(IBrokerOrderOwner defOwner)
            {
                DefaultOwner_ = defOwner; 
            }

            /// <summary>
            /// A null or empty ID returns the default owner, which is the form. Any other ID gets a
            /// new owner, and its trader ID is recorded once if it is positive. For example, two
            /// orders with trader ID 7 leave a single key 7.
            /// </summary>
            public IBrokerOrderOwner GetTempBrokerOrderOwner(string ownerid)
            {
                if (string.IsNullOrEmpty (ownerid))
                    return DefaultOwner_;

                TempBrokerOrderOwner tempOwner = new TempBrokerOrderOwner (ownerid);
                if (tempOwner.APTraderID_ > 0)
                {
                    if (!APTraderIDs_.ContainsKey (tempOwner.APTraderID_))
                        APTraderIDs_.Add (tempOwner.APTraderID_, null);
                }
                return tempOwner;
            }
        }

        /// <summary>
        /// The order of steps matters. The orders are loaded first, so their trader IDs are known.
        /// They are assigned to the account before base.OnAccRecCreated subscribes through them. If
        /// loading fails, a message box is shown and the steps continue with whatever accOrders
        /// holds.
        /// </summary>
        protected override void OnAccRecCreated(AccRec accRec)
        {
            AccOrders accOrders = new AccOrders (accRec);

            TempBrokerOrderOwnerCreater creater = new TempBrokerOrderOwnerCreater (this);

            try
            {
                accOrders.Load (
                    OrderStoragePath_,
                    new GetBrokerOrderOwnerHandler (creater.GetTempBrokerOrderOwner)
                    );
            }
            catch (Exception ex)
            {
                MessageBox.Show (
                    string.Format ("委託載入失敗: {0}\n{1}", accRec, ex.Message),
                    "PELRATOR", MessageBoxButtons.OK, MessageBoxIcon.Error
                   );
            }
            accRec.AccOrders_ = accOrders;

            // try using APTraders in APTraderIDs_ ...
            foreach (int key in creater.APTraderIDs_.Keys)
            {
                // Creates and loads a handler for each trader ID found. A handler that already
                // exists is reused and not loaded again.
                FetchAPOrderHandler (key, true);
            }

            base.OnAccRecCreated (accRec);
        }

        SortedList<int,APOrderHandler> APOrderHandlers_ 
            = new SortedList<int,APOrderHandler>();

        /// <summary>
        /// Returns the handler already registered for apTraderID. Otherwise it registers a new
        /// handler before loading it and loads it only when autoLoad is true.
        /// </summary>
        private APOrderHandler FetchAPOrderHandler(int apTraderID, bool autoLoad)
        {
            APOrderHandler handler;
            if (APOrderHandlers_.TryGetValue (apTraderID, out handler))
                return handler;

            APOrderHandlers_.Add (apTraderID, handler = new APOrderHandler (apTraderID));
            if (autoLoad)
                handler.Load (OrderStoragePath_, this);

            return handler;
        }

        string OrderStoragePath_;

        //  ----------------------------------------------------------

        #region IOrderOwner Members

        public void OnTraderCreated(BaseTradingCenter tradingCenter, APTrader trader)
        {
            // A newly created trader gets a handler that is loaded from storage if it did not
            // already exist.
            APOrderHandler handler = FetchAPOrderHandler (trader.APTraderID, true /* autoLoad */);
            handler.SwapTraderOrders (trader);
        }

        public void OnTraderDeleted(BaseTradingCenter tradingCenter, APTrader trader)
        {
            // A deleted trader whose handler does not yet exist gets a new handler that is not
            // loaded from storage.
            APOrderHandler handler = FetchAPOrderHandler (trader.APTraderID, false /* autoLoad */);
            handler.SwapTraderOrders (trader);
        }

        public void OnNewAPOrder(APTrader trader, APOrder apOrder)
        {
        }

        public void OnOrderChanged(
            APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border)
        {
        }

        #endregion
    }

    #endregion

} // end of namespace Fenvivia
