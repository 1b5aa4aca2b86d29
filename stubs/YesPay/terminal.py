#!/usr/bin/env python3
"""Stand-in for the YesPay terminal program, which drives a card terminal this machine lacks.

It listens on localhost on the terminal port (default 10000) and the receipt port (default 20000).
The till sends a purchase as "key=value" lines ending "99=0": 0 the transaction type (0 purchase),
1 the amount, 2 the reference, 3 customer not present (1) or present (0). The terminal answers in
the same form: 0 the type, 1 the amount, 2 the reference, 4 the result (0 approved, 5 declined),
5 the authorisation code, 6 the card number's last four digits, 7 how the card was read, then
"99=0". An amount ending in 99 pence is declined. Each purchase then prints a merchant and a
customer receipt on every connection to the receipt port, each beginning "MERCHANT:MERCHANT
RECEIPT" or "CUSTOMER:CUSTOMER RECEIPT", with a pause after each.

    python3 terminal.py [--terminal-port N] [--receipt-port N]
"""
import argparse
import socket
import socketserver
import threading
import time

receipt_clients = []
lock = threading.Lock()
last_auth = [4410]


def parse(message):
    return dict(line.split("=", 1) for line in message.strip().split("\n") if "=" in line)


class Terminal(socketserver.StreamRequestHandler):
    def handle(self):
        received = ""
        while not received.endswith("\n99=0\n") and not received.startswith("99=0\n"):
            byte = self.rfile.read(1)
            if not byte:
                return
            received += byte.decode("ascii")
        request = parse(received)
        amount = request.get("1", "0.00")
        approved = not amount.endswith(".99")
        with lock:
            last_auth[0] += 1
            auth = str(last_auth[0]) if approved else ""
        keyed = request.get("3") == "1"
        answer = {"0": request.get("0", "0"), "1": amount, "2": request.get("2", ""), "4": "0" if approved else "5",
                  "5": auth, "6": "0119", "7": "KEYED" if keyed else "ICC"}
        self.wfile.write(("".join(f"{k}={v}\n" for k, v in answer.items()) + "99=0").encode("ascii"))
        outcome = "APPROVED" if approved else "DECLINED"
        body = f"SALE GBP {amount}\nREF {request.get('2', '')}\nCARD ************0119 {answer['7']}\n{outcome} {auth}\n"
        threading.Thread(target=print_receipts, args=(body,), daemon=True).start()


def print_receipts(body):
    time.sleep(0.3)
    for header in ("MERCHANT:MERCHANT RECEIPT", "CUSTOMER:CUSTOMER RECEIPT"):
        with lock:
            clients = list(receipt_clients)
        for client in clients:
            try:
                client.sendall((header + "\n" + body).encode("ascii"))
            except OSError:
                with lock:
                    receipt_clients.remove(client)
        time.sleep(0.5)


def accept_receipt_clients(port):
    server = socket.socket()
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen()
    while True:
        client, _ = server.accept()
        with lock:
            receipt_clients.append(client)


if __name__ == "__main__":
    arguments = argparse.ArgumentParser()
    arguments.add_argument("--terminal-port", type=int, default=10000)
    arguments.add_argument("--receipt-port", type=int, default=20000)
    ports = arguments.parse_args()
    threading.Thread(target=accept_receipt_clients, args=(ports.receipt_port,), daemon=True).start()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    with socketserver.ThreadingTCPServer(("localhost", ports.terminal_port), Terminal) as terminal:
        print(f"YesPay terminal stand-in on ports {ports.terminal_port} and {ports.receipt_port}", flush=True)
        terminal.serve_forever()
