using Assets.Scripts.Network.Tcp.Socket;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using System;

using System.Collections.Generic;

using Assets.Scripts.ManageObject;

namespace Assets.Scripts.Services
{
    /// <summary>
    /// A singleton that builds one request object per call and hands it to Send with its protocol
    /// id. No response handling happens here; each method only fills the fields the request needs.
    /// </summary>
    public class SocketClientProtocolSender
    {
        /// <summary>
        /// Created once at type initialization. Socket is assigned later from outside, and until
        /// then requests are logged only.
        /// </summary>
        public static readonly SocketClientProtocolSender Instance = new SocketClientProtocolSender();
        /// <summary>
        /// Replacing the socket changes where all later requests go; requests already sent are not
        /// affected.
        /// </summary>
        internal ClientSocket Socket{ get; set;}
        internal bool IsConnected
        {
            get
            {
                // The checks short-circuit left to right. A null Socket yields false without
                // touching it, and CheckConnection runs only when IsConnected() has already
                // returned true.
                return Socket !=null && Socket.IsConnected() && Socket.CheckConnection();
            }
        }

        /// <summary>
        /// The hero's id. Many requests stamp it into UserId instead of taking an id from the
        /// caller.
        /// </summary>
        private Guid UserId
        {
            get
            {
                // This is read from the hero model on every access, so each request carries
                // whatever id the model holds at the moment it is built, not a value captured at
                // login.
                return ManageObjectFacade.HeroModel.UserId;
            }
        }   
        
        /// <summary>
        /// Every request but ChangePassword passes through here. The packet is written to the local
        /// log before the socket is checked. While Socket is null, requests are still logged but
        /// never sent, and the caller gets no sign of it.
        /// </summary>
        private void Send<T>(WeltadorClientSessionEnum protocol,T requestObject) where T : class
        {
            Util.SaveFiles.AppendLog<T>(Util.PacketLogType.Send, (int)protocol, requestObject);
            if(Socket != null)
                Socket.Send<T>((int)protocol, requestObject);
        }

        /// <summary>
        /// 로그인 요청
        /// </summary>
        /// <param name="recoverToken"> 시스템 쿠폰 생성 재귀 token </param>
        /// <param name="token"> 유저 계정 token </param>
        public void Login(Platform.Token token,Guid recoverToken)
        {
            // Unlike the other requests, a login without a socket returns before Send, so it
            // leaves no entry in the packet log either.
            if(Socket == null)
                return;

            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.Login;
            LoginRequest request = new LoginRequest();
            // A null token does not stop the login. The request still goes out, with the text of
            // Guid.Empty in place of a user token.
            request.Token = token != null ? token.token : Guid.Empty.ToString();
            request.ProtocolVersion = "09289c7b-5e8f-3b98-e713-b54b0e0840f1"; // 서버에 등록될 고정값
            // The recover token is forwarded unchanged, Guid.Empty included.
            request.RecoverToken = recoverToken;
            request.MacAddress = "FakeMacAddressWithUnity";
            // The device and OS types are fixed literals here. They are not read from the running
            // platform, so every build reports the same values.
            request.UserDeviceType = DeviceType.Pc;
            request.UserOsType = OSType.Windows;
            Send(protocol, request);
        }

        /// <summary>
        /// 로그아웃 요청
        /// </summary>
        public void Logout()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.Logout;
            LogoutRequest request = new LogoutRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 랭킹 정보 요청
        /// </summary>
        public void GetRankInfo()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetRankInfo;
            GetRankInfoRequest request = new GetRankInfoRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 유저 옵션 갱신 요청
        /// </summary>
        public void UpdateUserOption()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.UpdateUserOption;
            UpdateUserOptionRequest request = new UpdateUserOptionRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 유저 옵션 요청
        /// </summary>
        public void GetUserOption()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetUserOption;
            GetUserOptionRequest request = new GetUserOptionRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 닉네임 설정 요청
        /// </summary>
        /// <param name="nickName">닉네임</param>
        public void SetNickName(string nickName,string affiliateCode)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.SetNickName;
            SetNickNameRequest request = new SetNickNameRequest()
            {
                UserId = this.UserId,
                NickName = nickName,
                AffiliationCode = affiliateCode
            };
            Send(protocol, request);
        }

        public void ChangePassword(string currentPassword,string newPassword)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.ChangePassword;
            // Both passwords are placed in the request as given. The request goes straight to the
            // socket, so it is not written to the local packet log.
            ChangePasswordRequest request = new ChangePasswordRequest()
            {
                UserId = this.UserId,
                CurrentPassword = currentPassword,
                NewPassword = newPassword
            };
            if(Socket != null)
                Socket.Send<ChangePasswordRequest>((int)protocol, request);
        }

        /// <summary>
        /// 티켓 리스트 요청
        /// </summary>
        public void GetTickets()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetTickets;
            GetTicketsRequest request = new GetTicketsRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 토너먼트 티켓 구매 요청
        /// </summary>
        public void PurchaseTourneyTicket()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.PurchaseTourneyTicket;
            PurchaseTourneyTicketRequest request = new PurchaseTourneyTicketRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 잭팟 내역 정보 요청
        /// </summary>
        public void GetJackpotHistoryList()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetJackpotHistoryList;
            JackpotHistoryRequest request = new JackpotHistoryRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 서버에 유저 이미지(=아바타) 업로드 요청
        /// </summary>
        /// <param name="avatarId">아바타 ID</param>
        public void UpdatePlayerImage(int avatarId, string selfIntroduction)
        {
            // Unlike most methods here, the protocol id is passed inline instead of through a
            // local.
            UploadPlayerImageRequest request = new UploadPlayerImageRequest();
            request.UserId = UserId;
            request.AvatarId = avatarId;
            // The avatar type is always the Default member, sent as its enum name string rather
            // than its numeric value.
            request.AvatarType = Weltador.Common.AvatarType.DEFAULT.ToString();
            request.StatusText = selfIntroduction;
            Send(WeltadorClientSessionEnum.UpdatePlayerImage, request);
        }

        /// <summary>
        /// 잭팟 손정보 히스토리 요청
        /// </summary>
        public void GetJackpotHandHistory()
        {
            GetJackpotHandHistoryRequest request = new GetJackpotHandHistoryRequest();
            Send(WeltadorClientSessionEnum.GetJackpotHandHistory, request);
        }

        /// <summary>
        /// 서버에 지원되는 아바타 리스트 요청
        /// </summary>
        public void GetAvailableAvatarList()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetAvailableAvatarList;
            GetAvailableAvatarListRequest request = new GetAvailableAvatarListRequest();
            this.Send(protocol, request);
        }

        public void GetJackpotAmount()
        {
            GetJackpotAmountRequest request = new GetJackpotAmountRequest();
            Send(WeltadorClientSessionEnum.GetJackpotAmount, request);
        }

        /// <summary>
        /// 일별 Win/Loss 조회 요청
        /// </summary>
        public void GetDailyWinLoss(Guid userId,Guid tableId)
        {
            GetDailyWinLossRequest request = new GetDailyWinLossRequest()
            {
                UserId = userId,
                TableId = tableId
            };
            Send(WeltadorClientSessionEnum.GetDailyWinLoss, request);
        }

        /// <summary>
        /// 테이블 token 생성 요청
        /// </summary>
        public void CreateToken(Guid tableId)
        {
            CreateTokenRequest request = new CreateTokenRequest()
            {
                TableId = tableId
            };
            Send(WeltadorClientSessionEnum.CreateToken, request);
        }

        /// <summary>
        /// 친구 목록 요청
        /// </summary>
        public void GetBuddyList()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetBuddyList;
            GetBuddyListRequest request = new GetBuddyListRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 친구 해제 요청
        /// </summary>
        /// <param name="targetUserId">해제할 친구 ID</param>
        public void UnsubscribeBuddy(Guid targetUserId)
        {
            UnsubscribeBuddyRequest request = new UnsubscribeBuddyRequest()
            {
                TargetUserId = targetUserId,
            };
            Send(WeltadorClientSessionEnum.UnsubscribeBuddy, request);
        }

        /// <summary>
        /// 친구 추가 요청
        /// </summary>
        /// <param name="targetUserId">추가할 ID</param>
        public void RequestAddBuddy(Guid targetUserId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.RequestAddBuddy;
            RequestAddBuddyRequest request = new RequestAddBuddyRequest()
            {
                TargetUserId = targetUserId,
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 친구 대기 취소 요청
        /// </summary>
        /// <param name="targetUserId">취소할 ID</param>
        public void CancelAddBuddy(Guid targetUserId)
        {
            CancelAddBuddyRequest request = new CancelAddBuddyRequest()
            {
                TargetUserId = targetUserId,
            };
            Send(WeltadorClientSessionEnum.CancelAddBuddy, request);
        }

        /// <summary>
        /// 친구 수락 요청
        /// </summary>
        /// <param name="targetUserId">수락 ID</param>
        public void AcceptAddBuddy(Guid targetUserId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.AcceptAddBuddy;
            AcceptAddBuddyRequest request = new AcceptAddBuddyRequest()
            {
                TargetUserId = targetUserId,
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 친구 거절 요청
        /// </summary>
        /// <param name="targetUserId">거절 ID</param>
        public void DeclineAddBuddy(Guid targetUserId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.DeclineAddBuddy;
            DeclineAddBuddyRequest request = new DeclineAddBuddyRequest()
            {
                TargetUserId = targetUserId,
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 친구 검색
        /// </summary>
        /// <param name="keyword">검색어 2글자 이상</param>
        public void SearchBuddy(string keyword)
        {
            // A keyword under 2 characters is dropped without sending or logging. A null keyword
            // throws here, because Length is read before anything else.
            if (keyword.Length < 2)
                return;

            SearchBuddyRequest request = new SearchBuddyRequest()
            {
                Keyword = keyword
            };
            Send(WeltadorClientSessionEnum.SearchBuddy, request);
        }

        /// <summary>
        /// 친구 메시지 전송
        /// </summary>
        /// <param name="receiveUserId"> 받는 유저 아이디 </param>
        /// <param name="message"> 내용 </param>
        public void SendBuddyMessage(Guid receiveUserId, string message)
        {
            SendBuddyMessageRequest request = new SendBuddyMessageRequest()
            {
                ReceiveUserId = receiveUserId,
                Message = message
            };
            Send(WeltadorClientSessionEnum.SendBuddyMessage, request);
        }

        /// <summary>
        /// 귓말 전송
        /// </summary>
        /// <param name="receiver"> 받는 유저 아이디 </param>
        /// <param name="text"> 내용 </param>
        public void SendWhisper(WhisperEntity sender, Guid receiver, string text)
        {            
            SendWhisperRequest request = new SendWhisperRequest()
            {
                Sender = sender,
                Receiver = receiver,
                Text = text
            };
            Send(WeltadorClientSessionEnum.SendWhisper, request);
        }

        /// <summary>
        /// 친구별 쪽지 기록 요청
        /// </summary>
        public void GetBuddyMessageHistory(Guid userId, Guid buddyId, int chatSeq = 0, int count = 0)
        {
            // An empty user or buddy id returns silently, with nothing sent and nothing logged.
            // chatSeq and count are forwarded unchanged, including their default of 0.
            if (userId == Guid.Empty)
                return;

            if (buddyId == Guid.Empty)
                return;

            BuddyMessageHistoryRequest request = new BuddyMessageHistoryRequest()
            {
                UserId = userId,
                BuddyId = buddyId,
                ChatSeq = chatSeq,
                Count = count,
            };
            Send(WeltadorClientSessionEnum.GetBuddyMessageHistory, request);
        }

        /// <summary>
        /// 해당 쪽지 읽음 요청
        /// </summary>
        public void ReadBuddyMessage(Guid userId, Guid buddyId, int chatSeq)
        {
            // Same guard as the history request: both ids must be non-empty, or the read mark is
            // silently skipped.
            if (userId == Guid.Empty)
                return;

            if (buddyId == Guid.Empty)
                return;

            ReadBuddyMessageRequest request = new ReadBuddyMessageRequest()
            {
                UserId = userId,
                BuddyId = buddyId,
                ChatSeq = chatSeq,
            };
            Send(WeltadorClientSessionEnum.ReadBuddyMessage, request);
        }

        /// <summary>
        /// 유저 추가 정보 요청
        /// </summary>
        public void GetUserExtraInfo(Guid targetUserId)
        {
            GetUserExtraInfoRequest request = new GetUserExtraInfoRequest()
            {
                TargetUserId = targetUserId
            };
            Send(WeltadorClientSessionEnum.GetUserExtraInfo, request);
        }

        /// <summary>
        /// 친구에게 칩 선물하기
        /// </summary>
        /// <param name="receiveUserId">아이템을 수신받는 유저 아이디</param>
        /// <param name="amount">칩 수량</param>
        public void DonateChips(Guid receiveUserId, long amount)
        {
            // The amount is sent as given; this method does not check it against zero, a negative
            // value or the hero's balance.
            DonateChipsRequest request = new DonateChipsRequest()
            {
                UserId = this.UserId,
                ReceiveUserId = receiveUserId,
                Amount = amount
            };
            Send(WeltadorClientSessionEnum.DonateChips, request);
        }

        /// <summary>
        /// 섯다 테이블 생성 요청
        /// </summary>
        public void CreateDumpTable()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.CreateDumpTable;
            CreateDumpTableRequest request = new CreateDumpTableRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 섯다 테이블 방장의 대전 요청에 대한 응답
        /// </summary>
        /// <param name="isAccept">수락 유무</param>
        /// <param name="tableId">테이블ID</param>
        public void DecideDumpTableInvitation(bool isAccept, Guid tableId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.DecideDumpTableInvitation;
            DecideDumpTableInvitationRequest request = new DecideDumpTableInvitationRequest()
            {
                IsAccept = isAccept,
                TableId = tableId,
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 로비 입장 요청(Enter)
        /// </summary>
        public void EnterLobby()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.EnterLobby;
            EnterLobbyRequest request = new EnterLobbyRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 로비 유저 리스트 요청
        /// </summary>
        public void GetLobbyPlayers()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetLobbyPlayers;
            GetLobbyPlayersRequest request = new GetLobbyPlayersRequest();
            Send(protocol, request);
        }

        public void ItemExchange(int itemId)
        {
            ItemExchangeRequest request = new ItemExchangeRequest()
            {
                UserId = this.UserId,
                ItemId = itemId
            };
            
            Send(WeltadorClientSessionEnum.ItemExchange, request);
        }

        /// <summary>
        /// 결제 사용처 요청
        /// </summary>
        public void GetPaymentUsage()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetPaymentUsage;
            GetPaymentUsageRequest request = new GetPaymentUsageRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 리더보드 요청
        /// </summary>
        public void GetLeaderBoard()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetLeaderBoard;
            GetLeaderBoardRequest request = new GetLeaderBoardRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 보너스조회
        /// </summary>
        public void GetDailyBonus()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetDailyBonus;
            GetDailyBonusRequest request = new GetDailyBonusRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 보관함 리스트 요청
        /// </summary>
        public void GetGiftList()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetGiftBoxItemList;
            GetGiftBoxItemListRequest request = new GetGiftBoxItemListRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }
        /// <summary>
        ///  보관함 받기
        /// </summary>
        /// <param name="id"></param>
        public void TakeGift(long[] id)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.TakeGiftBoxItem;
            TakeGiftBoxItemRequest request = new TakeGiftBoxItemRequest()
            {
                UserId = this.UserId,
                ItemIds = id
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 핑 요청
        /// </summary>
        public void Ping(int lastPing)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.Ping;
            PingRequest request = new PingRequest()
            {
                UserId = this.UserId,
                LastPing = lastPing
            };
            Send(protocol, request);
        }
        public void ExceptZombieCheck()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.ExceptZombieCheck;
            // Carries only the hero's id.
            ExceptZombieCheckRequest request = new ExceptZombieCheckRequest()
            {
                UserId = this.UserId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 개인 테이블 생성 요청
        /// </summary>
        /// <param name="coverImageId"> 원본 이미지 ID </param>
        /// <param name="coverImage"> 원본 이미지 이진 데이터 </param>        
        /// <param name="blindId"> 블라인드 ID </param>
        /// <param name="feeId"> 게임당 수수료(+장내료) ID </param>
        /// <param name="maxBuyInId"> 최대 바이인 ID </param>
        /// <param name="minBuyInId"> 최소 바이인 ID </param>
        /// <param name="tableName"> 테이블 이름 </param>
        /// <param name="tableTopic"> 테이블 공지 </param>
        /// <param name="isAuto"> 자동 등록 여부 </param>
        public void CreatePrivateTable(int coverImageId, byte[] coverImage, int blindId,
                                        int feeId, int maxBuyInId, int minBuyInId,
                                        string tableName, string tableTopic, bool isAuto, GameType gameType, int maxPlayerId, int timeBettingId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.CreatePrivateTable;
            CreatePrivateTableRequest request = new CreatePrivateTableRequest()
            {
                BlindId = blindId,
                FeeId = feeId,
                MaxBuyInId = maxBuyInId,
                MinBuyInId = minBuyInId,
                TableName = new Norsatix.Services.Protocol.GameTable.TableName() { Id = tableName, Suffix = 0 },
                TableTopic = tableTopic,
                IsAutoRegister = isAuto,
                GameType = gameType,
                CoverImageId = coverImageId,
                CustomCoverImageFormat = CustomImageFormat.JPEG, // Unity에서는 JPEG 으로 고정
                CustomCoverImage = coverImage, // 계약서대로 그냥 그대로 보내주면 된다.
                MaxPlayersId = maxPlayerId, // 최대 인원 ID
                TimeBettingId = timeBettingId // 타임베팅 종류 ID
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 개인 테이블 종료 요청
        /// </summary>
        /// <param name="tableId"> 테이블 ID </param>
        public void ClosePrivateTable(Guid tableId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.ClosePrivateTable;
            ClosePrivateTableRequest request = new ClosePrivateTableRequest()
            {
                TableId = tableId,
                UserId = this.UserId
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 서버에 UserId로 유저의 테이블 리스트 요청
        /// </summary>
        public void GetUserTables()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetUserTables;
            GetUserTablesRequest request = new GetUserTablesRequest()
            {
                UserId = this.UserId
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 서버에 현금/토너먼트 검색 요청
        /// </summary>
        /// <param name="keyword"> 테이블명 등 검색할 수 있는 문자열 </param>
        /// <param name="category"> 서비스하는 방 종류 TableInformationType.Cash, TableInformationType.Tourney </param>
        /// <param name="gameType"> 테이블 장르 홀덤, 섯다 </param>
        public void SearchTable(string keyword, TableInformationType category, GameType? gameType = null)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.SearchTable;
            SearchTableRequest request = new SearchTableRequest()
            {
                Category = category,
                GameType = gameType,
                keyword = keyword,
                UserDeviceType = DeviceType.Pc,
                UserId = this.UserId
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 테이블 참여 응답
        /// </summary>
        /// <param name="accept"> 수락 여부 </param>
        /// <param name="tableId"> 테이블 ID </param>
        public void DecideInviteTableMember(bool accept, Guid tableId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.DecideInviteTableMember;
            DecideInviteTableMemberRequest request = new DecideInviteTableMemberRequest()
            {
                Accept = accept,
                TableId = tableId,
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 테이블 참여 요청
        /// </summary>
        /// <param name="tableId"> 테이블 ID </param>
        /// <param name="message"> 참여하고 싶은 메세지... </param>
        public void JoinTableMember(Guid tableId, string message)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.JoinTableMember;
            JoinTableMemberRequest request = new JoinTableMemberRequest()
            {
                TableId = tableId,
                Message = message
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 테이블 참여 요청 취소
        /// </summary>
        /// <param name="tableId"> 테이블 ID </param>
        public void CancelJoinTableMember(Guid tableId,Guid targetUserId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.CancelJoinTableMember;
            CancelJoinTableMemberRequest request = new CancelJoinTableMemberRequest()
            {
                TableId = tableId,
                UserId = targetUserId // 스펙 상에 소유자가 target임, 요청자는 UserId임.. 수정은 서버에..
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 개인테이블 생성/수정 템플릿 요청
        /// </summary>
        public void GetPrivateTableTemplate()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetPrivateTableTemplate;
            GetPrivateTableTemplateRequest request = new GetPrivateTableTemplateRequest();
            Send(protocol, request);
        }

        /// <summary>
        /// 개인테이블 정보 조회 쿼리(초대 모달용)
        /// </summary>
        public void GetPrivateTableInfo(Guid tableId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.GetPrivateTableInfo;
            GetPrivateTableInfoRequest request = new GetPrivateTableInfoRequest() 
            {
                TableId = tableId
            };
            Send(protocol, request);
        }

        /// <summary>
        /// 개인 테이블 등록된 유저 제거 요청
        /// </summary>
        /// <param name="tableId"> 테이블 ID </param>
        /// <param name="userId"> 제거할 유저 ID </param>
        public void UnregisterPrivateTableMember(Guid tableId, Guid userId)
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.UnregisterPrivateTableMember;
            UnregisterTableMemberRequest request = new UnregisterTableMemberRequest()
            {
                TableId = tableId,
                UserId = userId
            };

            Send(protocol, request);
        }

        /// <summary>
        /// 핑
        /// </summary>
        public void Ping()
        {
            WeltadorClientSessionEnum protocol = WeltadorClientSessionEnum.Ping;
            // This overload shares the PingRequest protocol id with Ping(int), but its payload is
            // a bare object with no UserId or LastPing. The log entry is typed as object for the
            // same reason.
            Send(protocol, new object());
        }

        #region 테이블

        /// <summary>
        /// 서버 테이블 정보 요청
        /// </summary>
        /// <param name="category"> 필터 타입 ex) TableInformationType.Cash </param>
        /// <param name="gameType"> 게임 타입 </param>
        /// <param name="pageIndex"> 페이지 인덱스 </param>
        /// <param name="pageSize"> 페이지 사이즈 </param>
        /// <param name="descending"> 내림 차순 여부 </param>
        /// <param name="sort"> 정렬 타입 </param>
        public void GetTables(TableInformationType category,
                              GameType? gameType = null,
                              int pageIndex = 1,
                              int? pageSize = null,
                              bool descending = false,
                              TableListSort sort = TableListSort.Default)
        {
            Send(WeltadorClientSessionEnum.GetTables, new Norsatix.Services.Protocol.GameTable.GetTablesRequest()
            {
                UserDeviceType = DeviceType.Pc,
                LastRequestedUtcTime = DateTime.UtcNow,
                Category = category,
                GameType = gameType,
                PageIndex = pageIndex,
                PageSize = pageSize,
                Descending = descending,
                Sort = sort,
            });
        }

        /// <summary>
        /// 서버 테이블 타입 요청
        /// </summary>
        public void GetTableTypes()
        {
            // The device type is the only field set; it is fixed to Unity.
            Send(WeltadorClientSessionEnum.GetTableTypes, new Norsatix.Services.Protocol.GameTable.GetTableTypesRequest()
            {
                UserDeviceType = DeviceType.Pc,
            });
        }

        /// <summary>
        /// 서버 테이블에 있는 플레이어 정보 요청
        /// </summary>
        /// <param name="tableId"> 조회할 테이블 ID </param>
        public void GetTablePlayers(Guid tableId)
        {
            Send(WeltadorClientSessionEnum.GetTablePlayers, new Norsatix.Services.Protocol.GameTable.GetTablePlayersRequest()
            {
                TableId = tableId,
            });
        }

        /// <summary>
        /// 여러개의 테이블 플레이어 정보 요청
        /// </summary>
        /// <param name="tableId"> 조회할 테이블 ID </param>
        public void GetMultiTablePlayers(List<Guid> tableId)
        {
            Send(WeltadorClientSessionEnum.GetMultiTablePlayers, new Norsatix.Services.Protocol.GameTable.GetMultiTablePlayersRequest()
            {
                TableId = tableId,
            });
        }

        /// <summary>
        /// 서버 대기열 테이블 마지막으로 예약한 정보 조회
        /// </summary>
        public void WaitingQueuePlace()
        {
            Send(WeltadorClientSessionEnum.WaitingQueuePlace, new Norsatix.Services.Protocol.GameTable.WaitingQueuePlaceRequest());
        }

        /// <summary>
        /// 서버 대기열 테이블 취소
        /// </summary>
        public void WaitingQueueCancel()
        {
            Send(WeltadorClientSessionEnum.WaitingQueueCancel, new Norsatix.Services.Protocol.GameTable.WaitingQueueCancelRequest());
        }

        /// <summary>
        /// 서버 캐시 게임 참여 요청
        /// </summary>
        /// <param name="tableTypeId"> 테이블 타입 ID </param>
        /// <param name="joinGameType"> 참여 방법</param>
        /// <param name="tableId"> 테이블 ID </param>
        /// <param name="buyInAmount"> 바이인 </param>
        /// <param name="autoActionFlag"> 자동 옵션 </param>
        public void JoinCashGame(uint tableTypeId, JoinGameType joinGameType, Guid tableId, long buyInAmount, AutoActionFlag autoActionFlag, long? autoRebuyAmount = null)
        {
            Send(WeltadorClientSessionEnum.JoinCashGame, new Norsatix.Services.Protocol.GameTable.JoinCashGameRequest()
            {
                UserId = this.UserId,
                TableTypeId = tableTypeId,
                EntryCount = 1,
                BuyInAmount = buyInAmount,
                JoinGameType = joinGameType,
                TableId = tableId,
                AutoActionFlag = AutoActionFlag.None | autoActionFlag,
                AutoRebuyAmount = autoRebuyAmount ?? buyInAmount, // 칩부족시 자동 충전할 금액
            });
        }

        #endregion

        #region 토너먼트

        /// <summary>
        /// 서버 토너먼트 리스트 요청
        /// </summary>
        /// <param name="isRequestCompleted"> 완료된 토너먼트 리스트도 불러올 것인가 </param>
        public void GetTourneyList(bool isRequestCompleted = false)
        {
            Send(WeltadorClientSessionEnum.GetTourneyList, new Norsatix.Services.Protocol.GetTourneyListRequest()
            {
                UserId = this.UserId,
                RequestCompleted = isRequestCompleted,
            });
        }

        /// <summary>
        /// 서버 토너먼트 브랜드 리스트 요청
        /// </summary>
        public void GetTourneyBrandList()
        {
            // This overload leaves Deleted at the request type's default. The overload below sets
            // it explicitly.
            Send(WeltadorClientSessionEnum.GetTourneyBrandList, new Norsatix.Services.Protocol.TourneyBrandListRequest()
            {

            });
        }

        /// <summary>
        /// 서버 토너먼트 브랜드 리스트 요청
        /// </summary>
        /// <param name="isDeleted"> 삭제된 브랜드 리스트를 볼것인가... </param>
        public void GetTourneyBrandList(bool isDeleted)
        {
            Send(WeltadorClientSessionEnum.GetTourneyBrandList, new Norsatix.Services.Protocol.TourneyBrandListRequest() 
            {
                Deleted = isDeleted,
            });
        }

        /// <summary>
        /// 서버에 등록되어있는 토너먼트 전체 유저 리스트 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void GetTourneyPlayers(Guid tourneyId)
        {
            Send(WeltadorClientSessionEnum.GetTourneyPlayers, new Norsatix.Services.Protocol.TourneyGetPlayersRequest()
            {
                TourneyId = tourneyId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 테이블 유저 리스트 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void GetTourneyTablePlayers(Guid tourneyId, Guid tableId)
        {
            Send(WeltadorClientSessionEnum.GetTourneyTablePlayers, new Norsatix.Services.Protocol.TourneyGetTablePlayersRequest()
            {
                TourneyId = tourneyId,
                TableId = tableId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 참여 요청
        /// </summary>
        /// <param name="tourneyEntryId"> 토너먼트 ID </param>
        public void RegisterTourneyEntry(Guid tourneyEntryId, TourneyBuyInType buyInType, Guid? buyInTicketId = null)
        {
            Send(WeltadorClientSessionEnum.RegisterTourneyEntry, new Norsatix.Services.Protocol.TourneyRegistrationRequest()
            {
                UserId = this.UserId,
                TourneyId = tourneyEntryId,
                BuyInType = buyInType,
                BuyInTicketId = buyInTicketId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 참여 취소 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void UnregisterTourneyEntry(Guid tourneyId)
        {
            Send(WeltadorClientSessionEnum.UnregisterTourneyEntry, new Norsatix.Services.Protocol.TourneyUnregistrationRequest()
            {
                UserId = this.UserId,
                TourneyId = tourneyId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 구독(조회) 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void SubscribeTourney(Guid tourneyId)
        {
            Send(WeltadorClientSessionEnum.SubscribeTourney, new Norsatix.Services.Protocol.TourneySubscribeRequest()
            {
                TourneyId = tourneyId,
                UserId = this.UserId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 구독(조회) 취소 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void UnsubscribeTourney(Guid tourneyId)
        {
            Send(WeltadorClientSessionEnum.UnsubscribeTourney, new Norsatix.Services.Protocol.TourneyUnsubscribeRequest()
            {
                TourneyId = tourneyId,
                UserId = this.UserId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 테이블 리스트 요청
        /// </summary>
        /// <param name="tourneyId"> 토너먼트 ID </param>
        public void GetTourneyTables(Guid tourneyId)
        {
            Send(WeltadorClientSessionEnum.GetTourneyTables, new Norsatix.Services.Protocol.TourneyGetTablesRequest()
            {
                TourneyId = tourneyId,
            });
        }

        /// <summary>
        /// 서버 토너먼트 재연결 정보 요청
        /// </summary>
        public void GetTourneyReconnectInformation()
        {
            Send(WeltadorClientSessionEnum.GetTourneyReconnectInformation, new Norsatix.Services.Protocol.TourneyGetReconnectInformationRequest()
            {
                UserId = this.UserId,
            });
        }
        #endregion

        #region 메가스핀

        /// <summary>
        /// 서버 메가 스핀 타입 리스트 쿼리
        /// Get Mega Spin Type List Query.
        /// </summary>
        public void GetMegaSpinTypeList()
        {
            Send(WeltadorClientSessionEnum.GetMegaSpinTypeList, new Norsatix.Services.Protocol.GetMegaSpinTypeListRequest()
            {
                // 더 입력할 것은 없다. 계약서 대로 해라.

            });
        }

        /// <summary>
        /// 서버 메가 스핀 리스트 요청
        /// </summary>
        public void GetMegaSpinList()
        {
            Send(WeltadorClientSessionEnum.GetMegaSpinList, new Norsatix.Services.Protocol.GetMegaSpinListRequest()
            {
                // 더 입력할 것은 없다. 계약서 대로 해라.
            });
        }

        /// <summary>
        /// 서버 메가 스핀 등록 요청
        /// </summary>
        /// <param name="buyInType"> 바이인 티켓 타입 </param>
        /// <param name="megaSpinId"> 메가 스핀 ID </param>
        public void RegisterMegaSpinEntry(TourneyBuyInType buyInType, int megaSpinId)
        {
            Send(WeltadorClientSessionEnum.RegisterMegaSpinEntry, new Norsatix.Services.Protocol.MegaSpinRegistrationRequest()
            {
                UserId = this.UserId,
                BuyInType = buyInType,
                MegaSpinId = megaSpinId,
            });
        }

        /// <summary>
        /// 서버 메가 스핀 등록 취소 요청
        /// </summary>
        public void UnregisterMegaSpinEntry()
        {
            // No spin id or user id is sent, so the request does not say which entry to cancel.
            Send(WeltadorClientSessionEnum.UnregisterMegaSpinEntry, new Norsatix.Services.Protocol.MegaSpinUnregistrationRequest()
            {
                // 더 입력할 것은 없다. 계약서 대로 해라.
            });
        }

        /// <summary>
        /// 서버 메가 스핀 스토리 요청
        /// </summary>
        public void GetMegaSpinStories()
        {
            Send(WeltadorClientSessionEnum.GetMegaSpinStories, new Norsatix.Services.Protocol.GetMegaSpinStoriesRequest()
            {
            });
        }

        /// <summary>
        /// 서버 메가 스핀 베스트 요청
        /// </summary>
        public void GetMegaSpinBestWinners()
        {
            Send(WeltadorClientSessionEnum.GetMegaSpinBestWinners, new Norsatix.Services.Protocol.GetMegaSpinBestWinnersRequest()
            {
            });
        }
        #endregion

        #region 티켓 템플릿

        /// <summary>
        /// 서버 토너먼트 티켓 템플릿 요청
        /// </summary>
        public void GetTicketTemplates()
        {
            Send(WeltadorClientSessionEnum.GetTicketTemplates, new Norsatix.Services.Protocol.GameTable.GetTicketTemplatesRequest()
            {
                // 입력값이 없으니 계약서대로~
            });
        }
        #endregion
    }
}
